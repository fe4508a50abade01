/*
 * Declares a storable item type identified by the fixed id "Sport_09".
 */
namespace GalraLio.MyGym.Logic.Facades
{
	public class Pelota : Storables.StorableType
	{
		public override string Id { get { return "Sport_09"; } }
	}
}
