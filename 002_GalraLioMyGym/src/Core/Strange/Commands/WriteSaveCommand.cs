/*
 * Packs the current save and writes it locally, then remotely. The Transaction completes from the
 * local write result alone. Read-only mode completes it as a success without writing. The JSON is
 * built on the calling thread, packing runs on the thread pool, and a semaphore shared by all
 * instances lets only one local write run at a time. The remote write happens after the
 * transaction is already complete, and its result is not checked.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Shop.Facade;
using UnityEngine;
using System.IO;
using System.Diagnostics;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public class WriteSaveCommand : Command
    {
        [Inject]
        public SaveData SaveData
        {
            get;
            set;
        }

        [Inject]
        public Transaction Transaction
        {
            get;
            set;
        }

        [Inject]
        public SavePipeline SavePipeline
        {
            get;
            set;
        }

        [Inject]
        public LocallySavedData LocallySavedData
        {
            get;
            set;
        }

        [Inject("Offline")]
        public ISaveIoWorker LocalWorker
        {
            get;
            set;
        }

        [Inject("Online")]
        public ISaveIoWorker RemoteWorker
        {
            get;
            set;
        }

        [Inject]
        public ISavePacker SavePacker
        {
            get;
            set;
        }

        [Inject]
        public ISaveParser SaveParser
        {
            get;
            set;
        }
        
        [Inject]
        public Logic.Core.Game Game
        {
            get;
            set;
        }

        /// <summary>
        /// Static, with a count of 1, so overlapping commands queue their local writes instead of
        /// writing at the same time.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim _writeSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        public async override void Execute()
        {

            if (Game.IsReadOnly)
            {
                Transaction.CompleteSuccessfuly();
                return;
            }

            var jsonSave = SaveParser.ToJson(SaveData.Result);

            // Only the packing is moved off the calling thread. SaveParser.ToJson has already run
            // on it.
            var raw = await Task.Run(() => GetRawSave(jsonSave));
            await _writeSemaphore.WaitAsync();

            try
            {
                if (await LocalWorker.Write(LocallySavedData.ClientId, raw) == false)
                {
                    Transaction.CompleteWithError();
                }
                else
                {
                    Transaction.CompleteSuccessfuly();
                }
            }
            finally
            {
                // Released in finally so that a failed or throwing local write does not block
                // later saves.
                _writeSemaphore.Release();
            }

            // Runs outside the semaphore, so remote writes from overlapping commands are not
            // serialised.
            await RemoteWorker.Write(LocallySavedData.ClientId, raw);
        }

        private byte[] GetRawSave(JObject jObject)
        {
            var result = SavePacker.Pack(jObject);
            
            return result;    
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the NEVER symbol is defined.
        /// </summary>
        [Conditional("NEVER")] // Instead of #define
        private void WriteUnpackedSaveAsJson(SaveData result)
        {
            var unpackedAsString = SavePipeline.ToJson(result.Result);
            File.WriteAllText(Application.persistentDataPath + "/savefile.unpacked.json", unpackedAsString);
        }
    }
}
