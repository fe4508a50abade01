/*
 * Result of parsing a save: an optional model plus an error flag.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public struct SaveParsingResult {
		public static SaveParsingResult Empty => default;
		/// <summary>
		/// A corrupted result has no model, so both IsEmpty and HasErrors are true.
		/// </summary>
		public static SaveParsingResult Corrupted => new SaveParsingResult { HasErrors = true };
		public SaveModel SaveModel { get; set; }
		public bool HasErrors { get; set; }
		public bool IsEmpty => SaveModel == null;
	}
}
