/*
 * Holds a reward's icon and count text for quest views.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests {
	public class SportQuestRewardViewData {
		public Sprite icon;
		public string countTxt;
	}
}
