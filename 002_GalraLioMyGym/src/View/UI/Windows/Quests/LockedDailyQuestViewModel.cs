/*
 * Binding model for a daily quest slot that is still locked. It holds only the level needed to
 * unlock the slot and raises change notifications for it.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
	[Binding]
	public class LockedDailyQuestViewModel : IDailyQuestPanelViewModel, INotifyPropertyChanged
	{
		int levelNeeded;

		[Binding]
		public int LevelNeeded
		{
			get { return levelNeeded; }
			set
			{
				if (levelNeeded == value) return;
				levelNeeded = value;
				OnPropertyChanged("LevelNeeded");
			}
		}

		public LockedDailyQuestViewModel(int levelNeeded)
		{
			LevelNeeded = levelNeeded;
		}

		/// <summary>
		/// A locked slot has no quest to show, so replacements are ignored.
		/// </summary>
		public void OnDailyQuestReplaced(DailyQuest oldOne, DailyQuest newOne)
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
