using System.IO;
using UnityEngine;

namespace FileSystem
{
    /// <summary>
    /// Where the game keeps its files, under the application's persistent data folder.
    /// </summary>
    public static class ResourcePaths
    {
        public static class Persistent
        {
            public static string SaveFullPath => Path.Combine(Application.persistentDataPath, "savegame.dat");
        }

        public static class Network
        {
            /// <summary>
            /// The older network data file, read once to carry its ids over.
            /// </summary>
            public static string networkDataFullPath => Path.Combine(Application.persistentDataPath, "network.dat");
        }
    }
}
