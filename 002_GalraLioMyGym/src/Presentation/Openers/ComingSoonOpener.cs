/*
 * Opens a window for the feature as "coming soon" when the player clicks it. The window type is
 * picked in the inspector by type name. Click handling and mode checks come from FeatureOpener.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.Shared.Utils;
using GalraLio.Shared.Utils.TypeProperty;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
    public class ComingSoonOpener : FeatureOpener
    {
        [TypeSelect(typeof(WindowType))] [SerializeField]
        private string windowType;

        /// <summary>
        /// Each read builds a new WindowType instance from the stored name.
        /// </summary>
        private WindowType type => TypeHelper.CreateInstanceOf<WindowType>(this.windowType);
        
        [UsedImplicitly] [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        protected override void OnClick(BaseEventData arg)
        {
            WindowWithOptionsRequest.Dispatch(type, new FeatureLockedWindowOptions() {IsComingSoon = true}); 
        }
    }
}
