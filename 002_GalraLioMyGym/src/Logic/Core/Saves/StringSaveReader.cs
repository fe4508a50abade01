/*
 * Treats the key itself as the save and decodes it from Base64 into bytes. A null key throws
 * ArgumentNullException, and invalid Base64 throws before any task is returned.
 */
using System;
using System.Threading.Tasks;


namespace GalraLio.MyGym.Logic.Core.Saves
{
    using static System.Convert;

    public class StringSaveReader : GalraLio.MyGym.Logic.Core.Saves.ISaveIoReader
    {
        public Task<byte[]> Read(string key = null)
        {
            if (key == null)
            {
                throw new ArgumentNullException();
            }

            return Task.FromResult<byte[]>(FromBase64String(key));
        }
    }
}
