/*
 * Shows a tooltip with a title and description next to a given `RectTransform`. It also answers
 * the resource purchase cost list's hint requests with the resource's name and description.
 */
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
   
    [AddComponentMenu("Kingdom/Presentation/Facades/Tooltip Presenter")]
    [DisallowMultipleComponent]
    public class TooltipPresenter : BasePresenter
    {
        private TooltipView view => gui.tooltip;

        protected override void Awake()
        {
            base.Awake();
            // Only the cost list of the resource purchase window is subscribed.
            SubscribeScrollView(gui.buyWithResources.costView);
        }

        private void SubscribeScrollView(CostViewSubList costView)
        {
            costView.onShowHintRequest+= ShowTooltipForResourceNear;
            costView.onHideTooltipRequest += Hide;
        }

        public void Hide() => view.Hide();
        public void Show(string title, string desc, RectTransform target)
        {
            view.title = title;
            view.description = desc;
            view.Show(target,false);
        }
        
        /// <summary>
        /// Title and description come from the storable type's name and description lookups.
        /// </summary>
        public void ShowTooltipForResourceNear(StorableType resourceType, RectTransform target)
        {
            view.title = Storable.Name(resourceType);
            view.description = Storable.Description(resourceType);
            view.Show(target,false);
        }
    }
}
