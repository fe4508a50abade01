/*
 * Static class exposing one shared read-only field that references an eight-byte array.
 */
namespace GalraLio.MyGym.Logic.Serialization
{
    public static class K
    {
        public static readonly byte[] sgs = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
    }
}
