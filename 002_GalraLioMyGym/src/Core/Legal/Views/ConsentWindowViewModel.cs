/*
 * View model for the consent window. Setting the under-16 flag hides the accept option and changes
 * the refuse text. Either button reports the flag with the choice through Callback before asking
 * the window to close.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    public class ConsentWindowViewModel : WindowViewModel
    {
        private bool isUnder16;
        private Action<bool, bool> callback;

        [Binding]
        public bool IsUnder16
        {
            get { return isUnder16; }
            set
            {
                // AcceptOptionAvailable and NoText are notified together with IsUnder16, since
                // both are computed from it.
                if (isUnder16 == value) return;
                isUnder16 = value;
                OnPropertyChanged(nameof(AcceptOptionAvailable));
                OnPropertyChanged(nameof(NoText));
                OnPropertyChanged(nameof(IsUnder16));
            }
        }

        [Binding]
        public bool AcceptOptionAvailable => !IsUnder16;

        /// <summary>
        /// Under 16 the refuse button shows the WeCanNotCollect text instead of RefuseToProvide.
        /// </summary>
        [Binding]
        public string NoText => !IsUnder16 ? Loc.Get("RefuseToProvide") : Loc.Get("WeCanNotCollect");

        public Action<bool, bool> Callback
        {
            get { return callback; }
            set
            {
                if (Equals(callback, value)) return;
                callback = value;
                OnPropertyChanged(nameof(Callback));
            }
        }

        [Binding]
        public void OnAcceptChosen()
        {
            Callback?.Invoke(IsUnder16, true);
            ReadyToClose();
        }
        [Binding]
        public void OnRefuseChosen()
        {
            Callback?.Invoke(IsUnder16, false);
            ReadyToClose();
        }
    }
}
