/*
 * Holds an objective's icon and count text for quest views.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests {
	public class SportQuestObjectiveViewData {
		public Sprite icon;
		public string countText;
	}
}
