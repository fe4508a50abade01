using System.IO;

namespace FileSystem
{
    public static class FileHelpers
    {
        /// <summary>
        /// Writes to a temporary file next to the target first and then moves it over the target,
        /// so a failed write never leaves a half-written file behind.
        /// </summary>
        public static void SafeWriteFile(byte[] data, string path)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var temporary = path + ".tmp";
            File.WriteAllBytes(temporary, data);
            File.Move(temporary, path, true);
        }
    }
}
