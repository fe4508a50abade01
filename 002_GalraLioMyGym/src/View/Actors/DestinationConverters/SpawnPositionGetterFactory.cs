/*
 * Registers the zone and coordinates spawn getters as the handlers the base factory chooses from
 * by destination type.
 */
using GalraLio.MyGym.View.Actors.DestinationConverters;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class SpawnPositionGetterFactory : BaseHandlerFactoryOf<ISpawnPositionGetter> {
		protected override ICanHandle<ISpawnPositionGetter>[] Handlers { get; } = {
			new ZoneSpawnPositionGetter(),
			new CoordinatesSpawnPositionGetter()
		};
	}
}
