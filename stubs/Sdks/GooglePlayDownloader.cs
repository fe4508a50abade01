// Stand-in for the Google Play OBB downloader plugin (class GooglePlayDownloader, global namespace): there is
// no shared storage with expansion files here, so the expansion directory is unknown (null) and a fetch
// downloads nothing. Given a directory, the main/patch file is looked up in it by the store's naming.
using System.IO;
using System.Linq;
using UnityEngine;

public static class GooglePlayDownloader
{
    public static string GetExpansionFilePath() => null;

    public static string GetMainOBBPath(string expansionFilePath) => Find(expansionFilePath, "main");

    public static string GetPatchOBBPath(string expansionFilePath) => Find(expansionFilePath, "patch");

    public static void FetchOBB() { }

    private static string Find(string directory, string kind) =>
        directory != null && Directory.Exists(directory)
            ? Directory.GetFiles(directory, kind + ".*." + Application.identifier + ".obb").FirstOrDefault()
            : null;
}
