/*
 * Lists the four world position getters, for person, zone, coordinates and equipment destinations,
 * that the base factory selects from by destination type.
 */
using GalraLio.MyGym;
using GalraLio.MyGym.View.Actors.DestinationConverters;

namespace GalraLio.MyGym.View.Actors.DestinationConverters {
	public class WorldPositionGetterFactory : BaseHandlerFactoryOf<IWorldPositionGetter> {
		protected override ICanHandle<IWorldPositionGetter>[] Handlers { get; } = {
			new PersonDestinationWorldPositionGetter(),
			new ZoneDestinationWorldPositionGetter(),
			new CoordinatesWorldPositionGetter(),
			new EquipmentWorldPositionGetter()
		};
	}
}
