/*
 * Wraps a possibly missing SaveModel together with where it came from: local, remote or initial.
 * Its flags let callers check for emptiness, parse errors and saves written by a newer build.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Data
{
	public abstract class SaveData
	{
		public virtual bool IsLocalSave => false;
		public virtual bool IsInitial => false;
		public SaveModel Result { get; set; }
		public bool IsEmpty => Result == null;
		/// <summary>
		/// This is set only by the parsing-result constructor. Saves built directly from a model
		/// always report false.
		/// </summary>
		public bool HasErrors { get; }
		/// <summary>
		/// The null check keeps this false for empty saves, so reading it never dereferences a
		/// missing model.
		/// </summary>
		public bool SaveCameFromNewerBuild => Result != null && Result.CameFromNewBuild;

		protected SaveData(SaveParsingResult result)
		{
			Result = result.SaveModel;
			HasErrors = result.HasErrors;
		}

		protected SaveData(SaveModel model)
		{
			Result = model;
		}
	}

	public class LocalSaveData : SaveData
	{
		public override bool IsLocalSave => true;

		public LocalSaveData(SaveParsingResult result) : base(result)
		{
		}

		public LocalSaveData(SaveModel model) : base(model)
		{
		}
	}

	public class RemoteSaveData : SaveData
	{
		public RemoteSaveData(SaveParsingResult result) : base(result)
		{
		}

		public RemoteSaveData(SaveModel model) : base(model)
		{
		}
	}

	public class InitialSaveData : SaveData
	{
		public override bool IsInitial => true;

		/// <summary>
		/// The default result has a null model and no errors. An initial save is therefore empty
		/// and error-free.
		/// </summary>
		public InitialSaveData() : base(SaveParsingResult.Empty)
		{
		}
	}
}
