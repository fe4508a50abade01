/*
 * Connects the advertisement logic to the UI and to equipment selection. Rewarded-video calls made
 * through the interface go to the logic object. A granted reward opens a confirmation window, and
 * either of its buttons claims that reward. Selecting locked sport equipment opens the shop on its
 * sport equipment category.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.WindowTypes;
namespace GalraLio.MyGym.Presentation.Facades
{
    public class PresentationAdvertisements : BasePresenter<PresentationAdvertisements,LogicAdvertisements>, IAdsInteractionProvider
    {
        protected override void Start()
        {
            base.Start();

			// Each equipment selection from now on is routed to OnEquipmentSelected below.
			equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
        }

	    private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo)
	    {
			// Only locked items of the Sport subtype lead to the shop, and every other selection
			// is ignored.
			if(equipmentInfo.estateType.itemType != EstateType.Subtype.Sport)
				return;
			
			if(!equipmentInfo.isLocked)
				return;

		    WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
		    {
			    Category = ShopItemType.SportEquipment,
		    });

	    }

	    bool IAdsInteractionProvider.IsRewardedVideoAvailable(string placement)
        {
			return logic.IsRewardedVideoAvailable(placement, false);
		}

	    bool IAdsInteractionProvider.ShowRewardedVideo(Action<bool, Cost> callback, string placement)
	    {
		    return logic.ShowRewardedVideo(callback, placement);
	    }
	    bool IAdsInteractionProvider.ShowRewardedVideo(Action<bool> callback, string placement)
	    {
		    return logic.ShowRewardedVideo(callback, placement);
	    }
		void IAdsInteractionProvider.RequestRewardedVideo()
        {
	        logic.RequestRewardedVideo();
        }

        void IAdsInteractionProvider.ConfirmAdReward(Cost reward)
        {
            OnAdsShowFinished(true, reward);
        }

        private void OnAdsShowFinished(bool result, Cost reward)
        {
            // Nothing is shown when the ad did not succeed or gave no reward.
            if (result && reward != null)
			{
                gui.confirmWnd.OnAdReward(reward.value);

                // Confirm and Cancel both claim the same reward, so closing the window either way
                // still grants it.
                gui.confirmWnd.OnConfirm = () => {
                    logic.ConfirmRewardedAd(reward);
                };

                gui.confirmWnd.OnCancel = () => {
                    logic.ConfirmRewardedAd(reward);
                };
            }
        }

        /// <summary>
        /// There is no view of its own, and the presenter shows its window through gui instead.
        /// </summary>
        protected override UIBaseView GetView()
        {
            return null;
        }
    }
}
