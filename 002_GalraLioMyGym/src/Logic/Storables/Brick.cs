/*
 * Declares a storable type registered in the factory under a fixed string id.
 */
namespace GalraLio.MyGym.Logic.Storables
{
    public class Brick : StorableType
    {
        public override string Id => "Expand_01";
    }
}
