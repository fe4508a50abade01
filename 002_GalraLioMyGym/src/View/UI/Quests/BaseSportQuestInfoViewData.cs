using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Quests
{
	/// <summary>
	/// What a sport quest window shows of one quest: its name, whether it can be claimed, one row
	/// per objective (the sportsman kind and how many are at hand out of the goal) and one row per
	/// reward.
	/// </summary>
	public abstract class BaseSportQuestInfoViewData<TData, TObjectiveLogic, TObjectiveData>
		where TData : SportQuestData
		where TObjectiveLogic : SportObjectiveLogic<TObjectiveData>
		where TObjectiveData : SportObjectiveData
	{
		public string questName;
		public bool isCompleted;
		public bool isClaimButtonEnabled;
		public bool isObjectivesCountShowing = true;
		public bool isBuyButtonInteractable = true;
		public readonly List<SportQuestObjectiveViewData> objectives;
		public readonly List<SportQuestRewardViewData> rewards;

		protected BaseSportQuestInfoViewData(SingleSportLaneQuest quest, LogicSportsmen sportsmanManager)
		{
			questName = Loc.Get(quest.questTypeId);
			// A lane quest's objectives count the sportsmen at hand (as the presenter's quest states and
			// board planks do); their own data stays open until the claim completes them.
			isCompleted = quest.Completed || quest.Objectives.All(o => o.IterationsDone >= o.IterationsGoal);
			// The claim button stays until the claim: the presenter first buys the sportsmen still missing.
			isClaimButtonEnabled = !quest.Claimed;
			var icons = SingletonResource<GUICollections>.instance;
			objectives = quest.Objectives.Select(objective => new SportQuestObjectiveViewData
			{
				icon = icons.sportsmenIcons.GetSportsmanIcon(objective.sportsmanType),
				countText = Mathf.Min(objective.IterationsGoal, sportsmanManager.GetSportsmanCount(objective.sportsmanType, null,
					PersonState.Idle, PersonState.Entering, PersonState.ExerciseComplete)) + "/" + objective.IterationsGoal,
			}).ToList();
			rewards = quest.rewards.Select(reward => new SportQuestRewardViewData
			{
				icon = RewardIcon(reward, icons),
				countTxt = reward.count.ToString(),
			}).ToList();
		}

		/// <summary>The icon of a reward kind; fit points have none in the icon sets.</summary>
		private static Sprite RewardIcon(SportQuestReward reward, GUICollections icons)
		{
			switch (reward.rewardType)
			{
				case SportQuestRewardType.Coin: return icons.GetSpriteCoins();
				case SportQuestRewardType.Experience: return icons.GetSpriteExp();
				case SportQuestRewardType.Fitbucks: return icons.GetSpriteBucks();
				case SportQuestRewardType.Platinum: return Icons.Currencies.IconByType(CurrencyType.Platinum);
				case SportQuestRewardType.Resource: return Storable.GetIcon(reward.itemId);
				default: return null;
			}
		}
	}
}
