using System;

namespace Logic.FacadesBase
{
	/// <summary>
	/// What the logic components learn when the game starts: whether the save is a fresh one, and
	/// when the loaded save was written (null when there was none to read).
	/// </summary>
	public class GameStartedData
	{
		public bool IsInitialSave { get; }
		public DateTime? LastSaveDate { get; }

		public GameStartedData(bool isInitialSave, DateTime? lastSaveDate)
		{
			IsInitialSave = isInitialSave;
			LastSaveDate = lastSaveDate;
		}
	}
}
