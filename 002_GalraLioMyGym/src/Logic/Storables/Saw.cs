/*
 * Declares a storable type registered in the factory under a fixed string id.
 */
namespace GalraLio.MyGym.Logic.Storables
{
    public class Saw : StorableType
    {
        public override string Id => "Storage_01";
    }
}
