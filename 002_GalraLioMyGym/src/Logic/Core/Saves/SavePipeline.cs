/*
 * Loads a save in stages. The reader fetches raw bytes for an optional key, the packer unpacks
 * them, the converter brings the result to the latest format and the parser builds the SaveModel;
 * each stage takes the previous one's output. ToJson runs the parser the other way. The three
 * injected stages must be set before either method is used.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;

namespace GalraLio.MyGym.Logic.Core.Saves
{
    /// <summary>
    /// Reads a save through a reader and turns it into a model: unpack, convert to the current
    /// version, parse. No data gives an empty result, any failure a corrupted one.
    /// </summary>
    public class SavePipeline
    {
        [Inject]
        public ISavePacker SavePacker { get; set; }

        [Inject]
        public ISaveConverter SaveConverter { get; set; }

        [Inject]
        public ISaveParser SaveParser { get; set; }

        public async Task<SaveParsingResult> GetSaveModelAsync(ISaveIoReader reader, string key = null)
        {
            byte[] data;
            try
            {
                // A read failure is logged only as a warning, yet it still yields Corrupted.
                data = await reader.Read(key);
            }
            catch (Exception e)
            {
                GalraLio.Debug.LogWarning($"Reading save with {reader.GetType().Name} failed: {e}");
                return SaveParsingResult.Corrupted;
            }

            // Checked outside the parse try, so missing data is reported as Empty and never as
            // corruption.
            if (data == null || data.Length == 0)
            {
                return SaveParsingResult.Empty;
            }

            try
            {
                // An exception from unpacking, conversion or parsing lands in the catch below and
                // is logged as an error.
                var json = SaveConverter.ConvertToLatest(SavePacker.Unpack(data));
                return new SaveParsingResult { SaveModel = SaveParser.FromJson(json) };
            }
            catch (Exception e)
            {
                GalraLio.Debug.LogError($"Save from {reader.GetType().Name} could not be parsed: {e}");
                return SaveParsingResult.Corrupted;
            }
        }

        public string ToJson(SaveModel model)
        {
            return SaveParser.ToJson(model).ToString();
        }
    }
}
