/*
 * Holds the fixed byte array that LocalNetworkData passes to EncryptionHelper.GK.
 */
namespace GalraLio.MyGym.Core.Network
{
    public static class K
    {
        public static readonly byte[] cids = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

    }
}
