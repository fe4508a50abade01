/*
 * Reads and writes the player's own save as raw bytes at one fixed persistent path. The key
 * argument is ignored in both directions, and both methods complete synchronously.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FileSystem;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public class LocalSaveWorker : ISaveIoWorker
    {
	    public Task<byte[]> Read(string key)
	    {
            var path = ResourcePaths.Persistent.SaveFullPath;
		    byte[] result = null;
            // A missing file yields null bytes rather than an error, so callers must treat null as
            // no save.
            if (File.Exists(path))
            {
                result = File.ReadAllBytes(path);
            }

            return Task.FromResult(result);
        }

        public Task<bool> Write(string key, byte[] data)
        {
            try
            {
                FileHelpers.SafeWriteFile(data, ResourcePaths.Persistent.SaveFullPath);
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                // Write failures are logged and returned as false instead of faulting the task.
                GalraLio.Debug.LogError(ex);
                return Task.FromResult(false);
            }
        }
    }
}
