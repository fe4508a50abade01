/*
 * Declares a storable type registered in the factory under a fixed string id.
 */
namespace GalraLio.MyGym.Logic.Storables
{
    public class Hammer : StorableType
    {
        public override string Id => "Storage_04";
    }
}
