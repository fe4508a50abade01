/*
 * Opens the HQ window from a city object and from a floating icon above it. Awake creates and
 * places the icon, and Start removes it outside main mode. PrepareClickHandler wires both the
 * trigger and the icon to the same action, and OnDestroy releases the icon. Options must be set
 * before a click, because it is passed as it is with the window request.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Scenarios.Tutorial.Sequences;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
    public class HqOpener : FeatureOpener
    {
        [SerializeField] private GenericOverheadIcon.Holder _iconHolder;

        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        // this value should be assigned before OnClick called
        public HqWindowOptions Options { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            _iconHolder.Instantiate(this);

            // The icon is given the position of the child named "OverheadPos" as read during
            // Awake.
            var actionObjForIcon = transform.Find("OverheadPos");
            _iconHolder.icon.worldPositionProvider = new View.UI.OverheadUI.FixedWorldPositionProvider(actionObjForIcon.position);
            _iconHolder.icon.gameObject.SetActive(true);
        }


        protected override void Start()
        {
            base.Start();

            if (!Game.IsInMainMode)
	            _iconHolder.Cleanup();
        }

        protected override void PrepareClickHandler()
        {
            base.PrepareClickHandler();
            // The icon's click goes straight to OpenHQAction, so it does not pass through
            // TryClick's mini-game and mode checks.
            _iconHolder.instance.onClick = OpenHQAction;
        }
        
        private void OpenHQAction()
        {
            // The window opens only when no tutorial is running, or while the trainers tutorial
            // runs.
            if (LogicTutorial.IsAnyTutorialRunning == false || LogicTutorial.IsTutorialRunning<TrainersTutorialSequence>())
            {

                WindowWithOptionsRequest.Dispatch(new HQ(), Options);
            }
        }

        protected override void OnClick(BaseEventData arg)
        {
            OpenHQAction();
        }

        protected override void OnDestroy()
        {
            _iconHolder.Cleanup();
            base.OnDestroy();
        }
    }
}
