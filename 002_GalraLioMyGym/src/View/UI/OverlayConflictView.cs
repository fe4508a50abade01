/*
 * Implements IConflictView by passing both calls straight to the SaveConflictView held by the
 * scene's OverlayUi, which Init looks up once.
 */
using System;
using GalraLio.MyGym.Core.Network;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class OverlayConflictView : IConflictView
    {
        private SaveConflictView conflictView;
        
        [PostConstruct]
        public void Init()
        {
            // Needs an active OverlayUi in a loaded scene when Init runs.
            conflictView = UnityEngine.Object.FindObjectOfType<OverlayUi>().saveConflict;
        }
        
        public void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.ShowSocialConflict(data, onUseCloud, onUseDevice);
        }

        public void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice)
        {
            conflictView.Show(data, onUseCloud, onUseDevice);
        }
    }
}
