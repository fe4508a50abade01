/*
 * Opens the news window when the mailbox object or its overhead UI is clicked, unless a tutorial
 * is running. PrepareClickHandler needs a MailboxCityObject on the same object.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
    public class NewsOpener : FeatureOpener
    {
        [UsedImplicitly][Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
        [UsedImplicitly][Inject] public LogicTutorial LogicTutorial { get; set; }
        
        protected override void PrepareClickHandler()
        {
            base.PrepareClickHandler();
            
            var mailbox = GetComponent<MailboxCityObject>();
            // The overhead action calls OnClick directly, so it does not pass through TryClick's
            // mini-game and mode checks.
            mailbox.overheadUiAction = () =>
            {
                OnClick(null);
            };
        }
        
        protected override void OnClick(BaseEventData arg)
        {
            if (LogicTutorial.IsAnyTutorialRunning)
				return;

            WindowRequestSignal.Dispatch(new NewsWindowType());
        }
    }
}
