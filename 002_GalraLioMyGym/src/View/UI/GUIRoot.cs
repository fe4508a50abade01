/*
 * The root UI view. It finds its window and panel components among its children, registers them
 * with a window manager, and routes window requests from injected signals to that manager. Awake
 * fills every view-typed property by reflection and publishes a static instance. Start builds the
 * manager, injects it, registers the windows, and wires HUD, manager and signal events, so the
 * manager exists only after Start. OnDestroy removes the signal listeners and clears the static
 * instance.
 */
namespace GalraLio.MyGym.View.UI {
  using System;
  using System.Linq;
  using DailyBonus;
  using HUD;
  using Logic.Shop.Items;
  using OverheadUI;
  using strange.extensions.injector.api;
  using strange.extensions.mediation.impl;
  using Trainers;
  using UI;
  using UI.Base;
  using UI.Quests;
  using UI.Windows;
  using UnityEngine;
  using GalraLio.MyGym.View.UI.Windows.General;
  using JetBrains.Annotations;
  using GalraLio.MyGym.Core.Analytics;
  using GalraLio.MyGym.Core.Strange.Signals;
  using GalraLio.MyGym.Logic.Core;
  using GalraLio.MyGym.Logic.Currencies;
  using GalraLio.MyGym.Logic.PlayerProfile;
  using GalraLio.MyGym.View.UI.WindowTypes;
  using GalraLio.MyGym.View.Actions;
  using GalraLio.MyGym.View.UI.Juice;
  using GalraLio.MyGym.View.UI.Windows.Offers;

  public class GUIRoot : View {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Static helpers such as HideWindows go through it.
    /// </summary>
    public static GUIRoot instance;

    [EditorAssigned, SerializeField] protected Transform windowsParent;
    [SerializeField, EditorAssigned] protected Transform popupsParent;

    public LayerMask UIOnlyLayerMask;
    public LeanTweenType windowOpeningType;
    public float windowOpeningTime;

    [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
    [Inject] public WindowClosed WindowClosed { get; set; }
    [Inject] public WindowOpened WindowOpened { get; set; }
    [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
    [Inject] public WindowHideRequest WindowHideRequest { get; set; }
    [Inject] public IAnalytics Analytics { get; set; }
    [Inject] public Game Game { get; set; }
    [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
    [Inject] public IInjectionBinder Binder { get; set; }
        
    private Canvas overheadUICanvas;
    private LayerMask defaultMainCameraLayerMask;
    public Camera UICamera;

    /// <summary>
    /// A deferred Linq query over public properties whose type derives from one of the two UI base
    /// classes. It is re-run each time it is enumerated, in Awake and again in Start.
    /// </summary>
    private System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> uiBaseViewProps;

    public DbgView dbgView { get; private set; }
    public WindowManager windows { get; private set; }

    public HUD.HUD hud { get; private set; }

    public ConfirmWnd confirmWnd { get; private set; }
    public ConfirmWithBucks confirmWithBucks { get; private set; }

    public DailyBonusView dailyBonus { get; private set; }
    public VisitorQuestsView visitorQuests { get; private set; }

    public LevelUpView levelUp { get; private set; }
    public TutorialMsgView tutorialMsg { get; private set; }
    public BuyWithResourcesView buyWithResources { get; private set; }

    public SportsmenView sportsmen { get; private set; }
    public SportLaneQuestView sportLaneQuest { get; private set; }

    public SportsmenAgencyView sportsmenAgency { get; private set; }
    public SportsmanTrainingView sportsmanTrainingView { get; private set; }
    public RankAchievmentsView rankAchievements { get; private set; }
    public RankLvlUpView rankLvlUp { get; private set; }

    public UpgradeEquipmentView upgradeEquipment { get; private set; }


    public SportClubLockedWindow SportClubLockedWindow { get; private set; }
    public JuiceBarLockedWindow JuiceBarLockedWindow { get; private set; }
    public SportAgencyLockedWindow SportAgencyLockedWindow { get; private set; }

    public MakeJuiceView makeJuice { get; private set; }

    public TrainersView trainers { get; private set; }

    public Windows.ShopWindow xshop { get; private set; }
    public SpecialOffersWindow offers { get; private set; }

    public TooltipView tooltip { get; private set; }

    /// <summary>
    /// SetUpProperties must run before tooltip is used, since it is the only shown code that
    /// assigns that property. The tooltip is enabled here and disabled again in Start.
    /// </summary>
    protected override void Awake() {
      base.Awake();
      instance = this;

      SetUpProperties();
      
      // The main camera's culling mask is saved only when a main camera exists.
      if (Camera.main != null) {
        defaultMainCameraLayerMask = Camera.main.cullingMask;
      }

      tooltip.gameObject.SetActive(true);
    }

    protected override void Start() {
      base.Start();

      if (dbgView != null) {
        dbgView.gameObject.SetActive(true);
      }

      // Needs OverheadUIManager.instance to exist by now. Its Canvas is passed to the manager and
      // is also what ToggleOverheadUI enables or disables.
      overheadUICanvas = OverheadUIManager.instance.gameObject.GetComponent<Canvas>();
      windows = new WindowManager(overheadUICanvas, hud, this, windowsParent, popupsParent);

      // The manager is created with new rather than by the container, so its injected members are
      // filled here before anything uses it.
      Binder.injector.Inject(windows, false);

      // OfType drops null properties and those that provide no window type. Of the rest, only
      // MonoBehaviours whose type is not the other-window type get registered.
      foreach (var window in uiBaseViewProps.Select(info => info.GetValue(this)).OfType<IWindowTypeProvider>().ToList()) {
        if (window.Type.IsNot<WindowTypes.OtherWindowType>()) {
          if (window is MonoBehaviour mono) {
            windows.AddWindow(window.Type, mono);
          }
        }
      }

      // Background clicks on the HUD go to the manager, so hud must have been found in Awake.
      hud.OnBackgroundClick += windows.OnBackgroundClick;
      tooltip.gameObject.SetActive(false);
      
      // Manager events are re-sent as signals. For opened windows only the type is passed on and
      // the window instance is dropped.
      windows.OnWindowCloseEvent += (type) => WindowClosed.Dispatch(type);
      windows.OnWindowOpenedEvent += (type, wnd) => WindowOpened.Dispatch(type);

      // Listeners are added only after the windows are registered, so no request reaches the
      // manager before it knows its windows.
      WindowRequestSignal?.AddListener(ShowWindow);
      WindowWithOptionsRequest?.AddListener(ShowWindowWithOptions);
      WindowHideRequest?.AddListener(HideWindows);

      windows.InitialShow();
    }

    private void SetUpProperties() {
      // IsSubclassOf does not match a property declared as exactly one of the two base types.
      uiBaseViewProps = GetType().GetProperties().Where(info => info.PropertyType.IsSubclassOf(typeof(UIGenericMonoBehaviour)) || info.PropertyType.IsSubclassOf(typeof(UIGenericMonoBehaviourView)));

      foreach (var propInfo in uiBaseViewProps) {
        // Inactive children are included. If several match, an error is logged and the first is
        // used; if none match, the property is set to null.
        var components = transform.GetComponentsInChildren(propInfo.PropertyType, true);
        if (components.Length > 1) {
          GalraLio.Debug.LogError($"There are more than one object of type {propInfo.PropertyType} in guiroot");
        }
        propInfo.SetValue(this, components.FirstOrDefault());
      }
    }

    private void ShowWindow(WindowType id) {
      windows.ShowWindowById(id);
    }

    private void ShowWindowWithOptions(WindowType id, IWindowOptions options) {
      windows.ShowWindowById(id, options);
    }
    
    protected override void OnDestroy() {
      base.OnDestroy();
      this.WindowRequestSignal?.RemoveListener(ShowWindow);
      this.WindowWithOptionsRequest?.RemoveListener(ShowWindowWithOptions);
      this.WindowHideRequest?.RemoveListener(HideWindows);

      instance = null;
    }

    // some windows needs to hide overheadUI, to not cover it by button, etc. kind of hiding
    public void ToggleOverheadUI(bool enable) {
      if (overheadUICanvas != null) {
        overheadUICanvas.enabled = enable;
      }
    }
    
    /// <summary>
    /// Shows either the bucks-needed or the need-money message, then sets the confirm action to
    /// open the bank and log a bank-open event. The bank opens on the coins tab when the price is
    /// coins only, even if spendBucksIfNecessary is true; otherwise it opens on FitBucks. The
    /// overhead UI is hidden in every case.
    /// </summary>
    public void NeedMoneyMsg(ItemPrice price, bool spendBucksIfNecessary = false) {
      if (spendBucksIfNecessary) {
        confirmWnd.OnBucksNeeded();
      } else {
        confirmWnd.OnNeedMoney(price);
      }

      if (price.IsCoinsOnly()) {
        confirmWnd.OnConfirm = () => {
          ShowWindowWithOptions(new Bank(), new BankWindowOptions { Currency = CurrencyType.Coins });
          Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
        };
      } else if (price.IsBucksOnly() | spendBucksIfNecessary) {
        confirmWnd.OnConfirm = () => {
          ShowWindowWithOptions(new Bank(), new BankWindowOptions { Currency = CurrencyType.FitBucks });
          Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
        };
      } else {
        confirmWnd.OnConfirm = () => {
          ShowWindowWithOptions(new Bank(), new BankWindowOptions { Currency = CurrencyType.FitBucks });
          Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
        };
      }

      ToggleOverheadUI(false);
    }

    /// <summary>
    /// Static, so it relies on the instance and on the manager created in Start. It returns the
    /// manager to its default view.
    /// </summary>
    public static void HideWindows() {
      instance.windows.OnShowDefault();
    }
  }
}
