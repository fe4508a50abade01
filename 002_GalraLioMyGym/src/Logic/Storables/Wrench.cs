/*
 * Declares a storable type registered in the factory under a fixed string id.
 */
namespace GalraLio.MyGym.Logic.Storables
{
    public class Wrench : StorableType
    {
        public override string Id => "Equip_01";
    }
}
