/*
 * Drives the juicer order icon: it shows a juice quest's objectives against what the storage holds
 * and routes drag and drop on the icon to the quest logic. The constructor takes the icon's shared
 * instance, hooks its drag and drop callbacks, starts with dropping switched off and subscribes to
 * storage updates, which OnDestroy must remove. Each storage change refreshes the overhead UI of
 * every quest's juicer through the parent. Both a drop on the icon and a successful bucks purchase
 * end in TryCompleteSelectedQuest.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;

namespace GalraLio.MyGym.Presentation.Quests
{
	public class PresentationQuestsJuicer : BasePresentationNested<JuiceQuestManager, PresentationQuests>
	{
	    [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IStorage Storage { get; set; }

		private JuicerOrderIcon orderView;
		/// <summary>
		/// Objective count of the last unfinished order shown by UpdateOrder, handed to the icon
		/// when a drag ends.
		/// </summary>
		private int itemsCount;

		public PresentationQuestsJuicer(JuiceQuestManager logic, PresentationQuests parentFacade) : base(logic, parentFacade)
		{
			orderView = JuicerOrderIcon.instance;
			orderView.dropHandler.OnDropCallback = OnDrop;
			orderView.dragHandler.OnDragBeginCallback = OnDragBegin;
			orderView.dragHandler.OnDragEndCallback = OnDragEnd;

		    orderView.dropHandler.isOn = false;

		    StorageUpdatedEvent.Event += OnStorageUpdatedEventEvent;
		}

	    public void OnDestroy()
		{
		    StorageUpdatedEvent.Event -= OnStorageUpdatedEventEvent;
		}

		private void OnStorageUpdatedEventEvent(int countTotal, int capacity, float capacityRatio) {
		    foreach (var q in logic.Quests) {
		        parent.characterInteractionProvider.UpdateOverheadUi(q.JuicerId);
		    }
		}

	    public void UpdateOrder(JuiceQuestLogic quest) {
	        // A completed quest hides every item of the main list; the copy list, the arrow and
	        // the rewards keep their last state.
	        if (quest.Completed) {
	            foreach (var item in orderView.items) {
	                item.isOn = false;
	            }
	            return;
	        }

		    itemsCount = quest.Objectives.Count;

			UpdateViewItems(orderView.items, quest.Objectives);

		    // Both lists get the same objectives; only the copy's result drives the arrow, which
		    // shows when every objective is met.
		    bool fruitsEnought = UpdateViewItems(orderView.itemsCopy, quest.Objectives);
		    orderView.arrowOn = fruitsEnought;

			orderView.GetComponentInChildren<QuestRewardView>().SetRewards(quest.Reward, false);
		}

		private bool UpdateViewItems(JuicerOrderIconItem[] viewItems, List<JuiceQuestObjectiveLogic> items)
		{
		    bool allCompleted = true;
			// View slots beyond the objective count are switched off, e.g. 4 slots and 2
			// objectives show slots 0 and 1. With no objectives every slot is off and the result
			// stays true.
			for (int i = 0; i < viewItems.Length; i++) {
				viewItems[i].isOn = i < items.Count;
				if (i < items.Count) {
					allCompleted &= UpdateViewItem(viewItems[i], items[i]);
				}
			}
			return allCompleted;
		}
	
		private bool UpdateViewItem(JuicerOrderIconItem viewItem, JuiceQuestObjectiveLogic item)
		{
			viewItem.sprite = Storable.GetIcon(item.Juice);
			
			int haveCount = Storage.GetResourcesCount(item.Juice);
			// Green text when the storage holds enough, red otherwise; e.g. 3 owned of 5 needed
			// gives a red "3/5" and no check mark.
			string color = haveCount >= item.Amount ? "<color=#B0E727FF>" : "<color=#FF8C8DFF>";
			viewItem.amount = color + haveCount + "/" + item.Amount + "</color>";
			viewItem.checkerOn = haveCount >= item.Amount;

			return haveCount >= item.Amount;
		}

		public void BuyShortageOfJuices(JuiceQuestLogic quest)
		{
			var price = quest.Order.ToItemPrice();
			// A null shortage means the player can already pay, and the method does nothing.
			var playerShortage = PlayerProfile.GetPriceShortage(price);
			
			if (playerShortage != null) {
				gui.confirmWithBucks.OnNeedResources2(playerShortage, Storage.GetExtraBucksPrice(price).value, false, true);

				gui.confirmWithBucks.OnOpenShop = () => {
					parent.WindowWithOptionsRequest.Dispatch(
						new View.UI.WindowTypes.Bank(),
						new View.UI.Windows.BankWindowOptions {
							Currency = CurrencyType.FitBucks,
						});
					parent.Analytics.DetailedGameEvent("Bank Open", "From", "PresentationQuestsJuicer:BuyShortageOfFruits");
				};

				gui.confirmWithBucks.OnConfirm = () => {
					// TryCompleteSelectedQuest runs only when the purchase reports success.
					if (logic.BuyShortageOfJuices(quest)) {
						logic.TryCompleteSelectedQuest();
					}
				};
			}
		}

		private void OnDragBegin()
		{
			orderView.OnDragBegin();
		}
		
		private void OnDragEnd()
		{
			orderView.OnDragEnd(itemsCount);
		}

		private void OnDrop()
		{
			logic.TryCompleteSelectedQuest();
		}
	}
}
