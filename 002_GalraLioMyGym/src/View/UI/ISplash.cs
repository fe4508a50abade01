using System;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// The loading splash: shown and hidden around scene loads, with a progress bar, progress text
    /// and tips. Called without a value, ShowProgress and ShowTip switch them on.
    /// </summary>
    public interface ISplash
    {
        void Show(Action onComplete = null);
        void Hide(Action onComplete = null);
        void UpdateProgress(float value);
        void UpdateProgressText(string text);
        void ShowProgress(bool value = true);
        void ShowTip(bool value = true);
    }
}
