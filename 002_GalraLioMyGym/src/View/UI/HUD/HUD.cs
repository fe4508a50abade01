/*
 * The root HUD view. On wake it collects every HudElement below it, inactive ones included, binds
 * two modal background images to a background-click event, and keeps a current HUDMode. Refreshes
 * are batched. RequestUpdateHUD, which only works once the game has started, and the game-started
 * signal both set a flag. LateUpdate consumes that flag once per frame and then either runs
 * CustomDefaultView or shows every element. The nested HudModeSelectStrategy is the only caller of
 * the private SetHUDMode, which refreshes at once when the mode changes. SlidingPanel is the base
 * for bottom panels: showing one hides the other panels under the same parent and asks the HUD for
 * a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace GalraLio.MyGym.View.UI.HUD
{

    #region type declaration

    [AddComponentMenu("Kingdom/View/UI/HUD/HUD")]
    [DisallowMultipleComponent]
    public class HUD : UIGenericMonoBehaviourView
    {
        #region fields

        /// <summary>
        /// Filled once in Awake; elements created later are not seen by ShowAll, Get, GetAll or
        /// SuspendAll.
        /// </summary>
        private List<Elements.HudElement> elements;
        /// <summary>
        /// Several requests in one frame collapse into a single DoUpdateHUD call in LateUpdate.
        /// </summary>
        private bool hudUpdateRequested;

        [Inject] public GameStarted GameStarted { get; set; }
        [Inject] public Logic.Core.Game Game { get; set; }

        public event Action OnBackgroundClick;
        /// <summary>
        /// When set, it replaces ShowAll completely during DoUpdateHUD, so the delegate decides on
        /// its own which elements appear.
        /// </summary>
        public Action CustomDefaultView;

        /// <summary>
        /// Starts as Club and changes only through SetHUDMode.
        /// </summary>
        private HUDMode hudMode = HUDMode.Club;

        public HudModeSelectStrategy ModeSelectStrategy { get; private set; }
        [SerializeField] public Button btnBack;
        [SerializeField] public PersonPanel.HUDPersonPanel personPanel;
        [SerializeField] public SportsmanPanel sportsmanPanel;
        [SerializeField] public ExerciseSelector.ExerciseSelectorPanel exerciseSelectorPanel;
        [SerializeField] public Skip.SkipPanel skipPanel;

        [SerializeField] public RectTransform focusPointLeft025;
        [SerializeField] public RectTransform focusPointRight025;

        #endregion

        #region properties

        public HUDMode Mode
        {
            get { return this.hudMode; }
        }

        public string sportsmenCount
        {
            set { this.genericView.SetText("sportsmenCout", value); }
        }

        public bool modalMode
        {
            set { this.genericView.SetActive("imgModalBkg", value); }
        }

        public bool modalModeTutorial
        {
            set { this.genericView.SetActive("imgModalBkgTutorial", value); }
        }

        public bool modalModeConfirm
        {
            set { this.genericView.SetActive("imgModalBkgConfirm", value); }
        }

        public bool wndMode { get; set; }

        /// <summary>
        /// Uses SlidingPanel.IsShown, which needs the panel to be both active in the hierarchy and
        /// enabled.
        /// </summary>
        public bool IsSomeBottomSlidingPanelActive
        {
            get { return exerciseSelectorPanel.IsShown || skipPanel.IsShown; }
        }

        #endregion

        #region methods

        protected override void Awake()
        {
            base.Awake();
            elements = GetComponentsInChildren<Elements.HudElement>(true).ToList();
            // imgModalBkgConfirm is not bound, so clicks on that background do not raise
            // OnBackgroundClick.
            BindBackgroundClick("imgModalBkg");
            BindBackgroundClick("imgModalBkgTutorial");
            ModeSelectStrategy = new HudModeSelectStrategy(this);
        }

        protected override void Start()
        {
            base.Start();
            // AddOnce drops the listener after its first dispatch, so only the first game start
            // triggers the initial refresh.
            GameStarted.AddOnce(OnGameStarted);
        }

        [UsedImplicitly]
        void LateUpdate()
        {
            // LateUpdate runs after every Update of the frame, so requests raised during Update,
            // such as from SlidingPanel.Show, are applied in the same frame.
            if (hudUpdateRequested)
            {
                // The flag is cleared before the refresh, so a request raised while DoUpdateHUD
                // runs is kept for the next frame.
                hudUpdateRequested = false;
                DoUpdateHUD();
            }
        }

        private void BindBackgroundClick(string component)
        {
            var eventTriggerComponent = genericView.GetComponent<EventTrigger>(component);
            var e = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerClick
            };
            // The event data is ignored; each pointer click on the background raises
            // OnBackgroundClick through BackgroundClick, and the entry is appended to any triggers
            // already on the component.
            e.callback.AddListener(eventData => { BackgroundClick(); });
            eventTriggerComponent.triggers.Add(e);
        }

        public void ShowAll(bool show = true)
        {
            foreach (var hudElement in elements)
            {
                // Whether an element really appears is decided inside TryShow.
                hudElement.TryShow(show);
            }
        }

        public T Get<T>() where T : Elements.HudElement
        {
            // First throws InvalidOperationException when no element of type T exists, while
            // GetAll returns an empty list in that case.
            return elements.OfType<T>().First();
        }

        public List<T> GetAll<T>() where T : Elements.HudElement
        {
            return elements.OfType<T>().ToList();
        }

        public Elements.Buttons.HudWindowOpener GetWindowOpener(WindowType type)
        {
            // Throws InvalidOperationException if no opener has the requested type.
            return elements.OfType<Elements.Buttons.HudWindowOpener>()
                .First(opener => opener.Type.Equals(type));
        }

        public void BackgroundClick()
        {
            if (OnBackgroundClick != null)
            {
                OnBackgroundClick.Invoke();
            }
        }

        private void SetHUDMode(HUDMode mode)
        {
            // Setting the same mode again does nothing; a new mode refreshes immediately instead
            // of waiting for LateUpdate.
            if (mode != hudMode)
            {
                hudMode = mode;
                DoUpdateHUD();
            }
        }

        public void RequestUpdateHUD()
        {
            // Before the game has started, requests are dropped; OnGameStarted sets the flag
            // itself, so the first refresh still happens.
            if (Game.HasStarted)
            {
                hudUpdateRequested = true;
            }
        }

        private void DoUpdateHUD()
        {
            if (CustomDefaultView == null)
            {
                ShowAll();
            }
            else
            {
                CustomDefaultView();
            }
        }

        public void SuspendAll(bool value)
        {
            foreach (var hudElement in elements)
            {
                hudElement.IsSuspended = value;
            }
        }

        /// <summary>
        /// The isInitialSave argument is ignored; the same refresh follows either kind of start.
        /// </summary>
        private void OnGameStarted(bool isInitialSave)
        {
            hudUpdateRequested = true;
        }

        #endregion

        #region nested

        /// <summary>
        /// It is nested so it can call HUD's private SetHUDMode.
        /// </summary>
        public class HudModeSelectStrategy
        {
            #region construction

            public HudModeSelectStrategy(HUD hud)
            {
                this.hud = hud;
            }

            #endregion

            #region fields

            private readonly HUD hud;
            /// <summary>
            /// This is the mode restored when global view ends. TryToBlatanlySetHudModeTo also
            /// writes it while global view is on, so a mode requested during global view takes
            /// effect on exit.
            /// </summary>
            private HUDMode modeBehindGlobalView;
            /// <summary>
            /// Null until the first TryToBlatanlySetHudModeTo call made outside global view.
            /// </summary>
            private HUDMode? _previousMode;

            #endregion

            #region properties

            bool IsInGlobalView { get; set; }
            public bool ForbidGlobalViewSwitching { get; set; }

            #endregion

            #region methods

            public void SetGlobalView(bool value)
            {
                if (ForbidGlobalViewSwitching)
                {
                    return;
                }
                IsInGlobalView = value;
                // Example: in GymOverview, SetGlobalView(true) stores GymOverview and switches to
                // None, and SetGlobalView(false) switches back to GymOverview.
                if (value)
                {
                    modeBehindGlobalView = hud.Mode;
                    hud.SetHUDMode(HUDMode.None);
                }
                else
                {
                    hud.SetHUDMode(modeBehindGlobalView);
                }
            }

            public void TryToBlatanlySetHudModeTo(HUDMode mode)
            {
                modeBehindGlobalView = mode;
                if (!IsInGlobalView)
                {
                    // The mode being left is recorded so SetPreviousMode can step back. Because
                    // that call records again, repeated SetPreviousMode calls toggle: from Club,
                    // setting A gives previous Club; SetPreviousMode returns to Club with previous
                    // A.
                    _previousMode = hud.Mode;
                    hud.SetHUDMode(mode);
                }
            }

            public void SetPreviousMode()
            {
                // Falls back to GymOverview when no previous mode has been recorded.
                TryToBlatanlySetHudModeTo(_previousMode ?? HUDMode.GymOverview);
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Base class for all sliding panels in HUD, to simplify UI management.
    /// </summary>
    [DisallowMultipleComponent]
    public abstract class SlidingPanel : UI.Base.UIGenericMonoBehaviour
    {
        public UnityEngine.Events.UnityEvent onShow;
        public UnityEngine.Events.UnityEvent onHide;

        /// <summary>
        /// This is collected from every descendant of the parent, so it includes this panel and any
        /// deeper nested panels; Show skips only this one.
        /// </summary>
        private SlidingPanel[] siblings;

        private HUD hud;

        public bool IsShown
        {
            get { return gameObject.activeInHierarchy && enabled; }
        }

        protected void Start()
        {
            // hud stays null when no HUD is above the panel, and the later refresh request is then
            // skipped.
            hud = GetComponentInParent<HUD>();
            // Panels start hidden after Start, whatever their state in the scene.
            gameObject.SetActive(false);
            if (transform.parent != null)
            {
                siblings = transform.parent.gameObject.GetComponentsInChildren<SlidingPanel>(true);
            }
        }

        public virtual void Show()
        {
            if (!IsShown)
            {
                // Every other panel found at Start is hidden before this one shows.
                if ((siblings != null) && (siblings.Length > 0))
                {
                    foreach (var sibling in siblings)
                    {
                        if (!ReferenceEquals(sibling, this))
                            sibling.Hide();
                    }
                }

                enabled = true;
                gameObject.SetActive(true);
                if (onShow != null) onShow.Invoke();
            }
            // The refresh is requested even when the panel was already shown.
            if (hud != null)
            {
                hud.RequestUpdateHUD();
            }

        }

        public virtual void Hide()
        {
            if (IsShown)
            {
                // enabled is cleared first, so IsShown already reads false while onHide listeners
                // run and further Hide calls return early. When onHide is set, the GameObject is
                // left active for those listeners.
                enabled = false;
                if (onHide != null)
                {
                    onHide.Invoke();
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    #endregion
}
