/*
 * Base for clickable city features. When GameStarted fires, and the game is in main mode or the
 * object is flagged active in demo mode, it replaces the object's EventTrigger entries with one
 * pointer-click handler. That handler calls TryClick, which filters by game state before calling
 * the subclass's OnClick.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
    [RequireComponent(typeof(EventTrigger))]
    public abstract class FeatureOpener : strange.extensions.mediation.impl.View
    {
        [SerializeField][EditorAssigned] protected bool activeInDemoMode;

        [Inject] public Game Game { get; set; }
        [Inject] public GameStarted GameStarted { get; set; }

        protected override void Start()
        {
            base.Start();
            // Click handlers are attached only when GameStarted fires, not here. The bool the
            // signal carries is not used.
            GameStarted.AddListener(OnGameStarted);
        }

        protected virtual void OnGameStarted(bool arg)
        {
            if (Game.IsInMainMode || activeInDemoMode)
            {
                PrepareClickHandler();
            }
        }

        protected virtual void PrepareClickHandler()
        {
            var trigger = this.GetComponent<EventTrigger>();
            var triggerEvent = new EventTrigger.TriggerEvent();
            // Clearing first leaves exactly one click entry, even if GameStarted fires more than
            // once.
            trigger.triggers.Clear();
            triggerEvent.AddListener((_) => TryClick());
            trigger.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerClick, callback = triggerEvent });
        }

        public void TryClick()
        {
            // Clicks are dropped during a mini-game. The mode is checked again here because
            // TryClick is public and other callers, such as overhead icons, reach it without the
            // trigger.
            if (Game.IsInMiniGame)
            {
                return;
            }

            if (Game.IsInMainMode || activeInDemoMode)
            {
                OnClick(null);
            }
        }

        protected abstract void OnClick([CanBeNull] BaseEventData arg);
    }
}
