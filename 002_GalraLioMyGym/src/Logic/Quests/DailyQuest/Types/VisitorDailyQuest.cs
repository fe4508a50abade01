/*
 * Daily quest that moves forward one step for each completed visitor quest, with a hint that
 * selects a visitor in the gym. Subscribe and Unsubscribe add and remove the visitor-completion
 * listener; progress and completion then follow the base quest's step counting. PerformHint picks
 * a random selectable visitor, preferring one not training.
 */
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public class VisitorDailyQuest : DailyQuest
	{
		[Inject]
		public IPersonManager PersonManager { get; set; }
		[Inject]
		public QuestCompleted<VisitorQuestLogic, VisitorQuestData> VisitorQuestCompleted { get; set; }
		[Inject]
		public WindowHideRequest WindowHideRequest { get; set; }


		public VisitorDailyQuest(DailyQuestData data, IQuestRewardModifier<DailyQuest>[] modifiers = null) :
			base(data, modifiers)
		{
		}

		public override DailyQuestType DailyQuestType
		{
			get { return DailyQuestType.VisitorQuest; }
		}

		public override string Title
		{
			get { return Loc.Get("dailyQuestTypeVisitorQuestQuestSubTitle"); }
		}

		public override Sprite Icon
		{
			get { return Icons.General.Visitor; }
		}

		public override void Subscribe()
		{
			// Progress is counted only between Subscribe and Unsubscribe.
			VisitorQuestCompleted.AddListener(OnVisitorQuestCompleted);
		}

		private void OnVisitorQuestCompleted(VisitorQuestLogic visitorQuestLogic)
		{
			CompleteStep();
		}

        public override void Unsubscribe()
		{
			VisitorQuestCompleted.RemoveListener(OnVisitorQuestCompleted);
		}

		public override QuestHintResult PerformHint()
		{
			// Candidates are selectable visitors other than the one already selected.
			var visitors = PersonManager.persons.Values.OfType<PersonVisitor>()
				.Where(visitor => (visitor.id != PersonManager.selectedCharacterId))
				.Where(visitor => visitor.isSelectable)
				.ToList();
			if (!visitors.Any())
			{
				return QuestHintResult.Error;
			}
			visitors.Shuffle();

			// After the shuffle, the first visitor not training is preferred, falling back to the
			// first shuffled visitor when all are training; the window is then hidden.
			var visitorToSelect = visitors.FirstOrDefault(visitor => !visitor.isTraining);
			PersonManager.SelectCharacterRequest(visitorToSelect?.id ?? visitors.First().id);
			WindowHideRequest.Dispatch();
			return QuestHintResult.Ok;
		}
    }
}
