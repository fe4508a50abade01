/*
 * Declares a storable type registered in the factory under a fixed string id.
 */
namespace GalraLio.MyGym.Logic.Storables
{
    public class Drill : StorableType
    {
        public override string Id => "Expand_04";
    }
}
