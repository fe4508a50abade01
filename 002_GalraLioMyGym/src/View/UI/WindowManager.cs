/*
 * Shows and hides game windows of two kinds: scene windows registered once through AddWindow and
 * toggled on and off, and windows instantiated from prefabs by ShowWindowById, injected, tracked
 * in a list and destroyed when closed. Each window reports back through its OnShow_WndManager and
 * OnHide_WndManager callbacks, which lead into OnShow. OnShow records the current type, toggles
 * registered windows, sets HUD modal flags and the overhead canvas, raises the open and close
 * events, logs analytics and updates the camera. A re-entry flag turns nested show or hide
 * requests into no-ops, and PreventWindowClose freezes the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Utils;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class WindowManager
    {
        private Canvas _overheadUICanvas;
        private HUD.HUD _hud;
        private GUIRoot gui;
        /// <summary>
        /// Set while OnShow runs; a show or hide that arrives meanwhile, for example from a
        /// window's hide callback, is logged and dropped.
        /// </summary>
        private bool recursionShowGuard;
        /// <summary>
        /// While true, OnShow and OnBackgroundClick return at once, so neither showing a window nor
        /// returning to the empty state changes anything.
        /// </summary>
        private bool preventWindowClose;
        public TStates states;
        private readonly Transform windowsParent;
        private readonly Transform popupsParent;
        /// <summary>
        /// Registered scene windows keyed by type; because types compare by runtime type, each type
        /// holds at most one view.
        /// </summary>
        private Dictionary<WindowType, UIBaseView> wnds = new Dictionary<WindowType, UIBaseView>();
        /// <summary>
        /// Live prefab-made instances; several of one type can coexist, since ShowWindowById
        /// instantiates again whenever the type is not current or its window does not support
        /// updating.
        /// </summary>
        private List<Windows.General.Window> openWindowsFromResources = new List<Windows.General.Window>();
        /// <summary>
        /// The type last passed through OnShow; NoWindow means nothing is shown, and OnShow resets
        /// it to NoWindow while it closes and toggles windows.
        /// </summary>
        private WindowType curType = new NoWindow();
        
        [Inject]public IAnalytics Analytics { get; set; }
        [Inject]public Windows.IWindowPrefabProvider WindowPrefabProvider { get; set; }
        [Inject]public IInjectionBinder InjectionBinder { get; set; }
        
        public event OnWindowOpened_Delegate OnWindowOpened_Callback;
        public event OnWindowOpened_Delegate2 OnWindowOpenedEvent;
        public event OnWindowClose_Delegate OnWindowCloseEvent;

        public HUD.HUD hud => _hud;

        public void SetGuiRoot(GUIRoot gui_) => gui = gui_;

        /// <summary>
        /// Registered windows come first. Otherwise the latest prefab-made window of curType is
        /// returned, or the first prefab-made window when none is of curType (a closed dialog's).
        /// </summary>
        public UIBaseView CurrentWindow
        {
            get
            {
                if (curType is NoWindow)
                    return null;

                if (wnds.ContainsKey(curType))
                    return wnds[curType];

                if (!openWindowsFromResources.Any())
                    return null;
                
                return openWindowsFromResources.LastOrDefault(w => w.Type.Equals(curType)) ?? openWindowsFromResources.First();
            }
        }
        
        /// <summary>
        /// Write-only switch for the overhead canvas; with no canvas connected it logs an error
        /// instead.
        /// </summary>
        private bool overheadUIOn
        {
            set
            {
                if (_overheadUICanvas != null)
                    _overheadUICanvas.enabled = value;
                else Debug.LogError("OverheadUI not connected to WindowManager");
            }
        }

        public WindowManager(Canvas overheadUICanvas, HUD.HUD hudObj, GUIRoot gui, Transform windowsParent, Transform popupsParent)
        {
            this.gui = gui;
            this.windowsParent = windowsParent;
            this.popupsParent = popupsParent;
            _overheadUICanvas = overheadUICanvas;
            _hud = hudObj;
        }

        /// <summary>
        /// When the requested type is already current and its window supports updating, the options
        /// are applied in place. Otherwise a registered window is shown directly, and any other
        /// type gets a fresh prefab instance.
        /// </summary>
        public void ShowWindowById(WindowType id, Windows.General.IWindowOptions options = null, bool show = true)
        {
            if (curType.Equals(id))
            {
                if (CurrentWindow is Windows.General.Window win && win.SupportsUpdate)
                {
                    win.UpdateWithOptions(options);
                    return;
                }
            }
            Debug.Log($"Showing {id}");
            if (!wnds.ContainsKey(id))
            {
                var header = WindowPrefabProvider.GetWindowById(id);
                Transform nextWindowParent;
                if (header.ShowOnGlobalUi)
                {
                    nextWindowParent = GameObject.Find("Global UI/Windows").transform;
                }
                else
                {
                    nextWindowParent = header.IsPopUp ? popupsParent : windowsParent;
                }
                var wnd = UnityEngine.Object.Instantiate(header, nextWindowParent);
                InjectionBinder.injector.Inject(wnd);
                wnd.OnShow_WndManager = () => OnShow(wnd);
                // With CloseAllOnHide, hiding returns to the empty state through OnShowDefault;
                // otherwise hiding destroys only the instances of its own type through Close,
                // leaving curType unchanged.
                if (wnd.CloseAllOnHide)
                {
                    wnd.OnHide_WndManager = OnShowDefault;
                }
                else
                {
                    wnd.OnHide_WndManager = () => Close(wnd.Type);
                }
                wnd.transform.localScale = Vector3.zero;
                // Listed at once, so CurrentWindow and Close can find the instance during the 0.05
                // s before the delayed ShowWithOptions call.
                openWindowsFromResources.Add(wnd);
                
                DOVirtual.DelayedCall(0.05f, () =>
                {
                    wnd.ShowWithOptions(options);
                });
            }
            else
            {
                var w = wnds[id];
                if (w is Windows.General.Window win)
                {
                    win.ShowWithOptions(options);
                }
                else
                {
                    w.Show();
                }
            }
        }

        public void AddWindow(WindowType id, MonoBehaviour mb)
        {
            var gameObject = mb.gameObject;
            var windowGeneric = mb.GetComponent<Windows.General.Window>();
            // A scene window stays active only if it is not a generic Window or asks to be
            // preloaded.
            gameObject.SetActive(windowGeneric == null || windowGeneric.NeedPreloadOnStart);
            var view = gameObject.GetComponent<UIBaseView>();
            if (view != null)
            {
                view.OnShow_WndManager = () => OnShow(view);
                view.OnHide_WndManager = OnShowDefault;
                // The callbacks are already wired when a duplicate is rejected here, so the
                // rejected view still routes show and hide into this manager, while the first view
                // keeps the slot.
                if (wnds.ContainsKey(id))
                {
                    Debug.LogError($"Cannot have two windows with same type {id}. The first one is {wnds[id].gameObject.name}, second: {mb.gameObject.name}");
                    return;
                }
                wnds.Add(id, view);
            }
            else Debug.LogError("WindowManager: object not inherited from UIBaseView");
        }

        /// <summary>
        /// A null window means the empty state: every registered window except the tutorial message
        /// is hidden and all HUD modal flags are cleared.
        /// </summary>
        private void OnShow([CanBeNull] UIBaseView window)
        {
            var windowType = window?.Type ?? new NoWindow();
            Debug.Log($"on show {windowType}");
            if (preventWindowClose) return;
            if (recursionShowGuard)
            {
                if (windowType is NoWindow)
                    Debug.LogFormat("Show/Hide recursion, request to hide windows is ignored! Stack:\n\n.{0}", StackTraceUtility.ExtractStackTrace());
                else Debug.LogWarningFormat("Show/Hide recursion, request to show {0} is ignored! Stack:\n\n.{1}", windowType, StackTraceUtility.ExtractStackTrace());
                return;
            }

            // In edit mode only pop-ups and the empty state get through; other show requests are
            // dropped before the guard is set.
            if (states.inEditMode &&
                windowType.IsNot<PopUp>() &&
                windowType.IsNot<NoWindow>()) {
                return;
            }

            recursionShowGuard = true;
            hud.wndMode = windowType.IsNot<NoWindow>();
            var oldType = curType;
            // curType reads NoWindow while windows are closed and toggled below, and while the
            // open events run, so anything querying GetCurrentType then sees no window.
            if (curType.IsNot<NoWindow>())
                curType = new NoWindow();
            // Prefab-made windows are destroyed unless the shown window has CloseAllOnShow turned
            // off; before the toggling, so a window a hidden one's callback opens (the unfollow
            // dialog's cancel re-opening the friends window) is kept.
            CloseWindows(window);
            foreach (var kvp in wnds)
            {
                // Tutorial messages are skipped, so one on screen is neither hidden when another
                // window shows nor shown by this loop.
                if (kvp.Key is TutorialMsg)
                    continue;
                kvp.Value.ShowHideInternal(kvp.Key.Equals(windowType));
            }

            if (windowType is NoWindow)
            {
                hud.modalMode = false;
                hud.modalModeTutorial = false;
                hud.modalModeConfirm = false;
                overheadUIOn = true;

                CameraController.instance.UnstashIfStashed();
            }
            else
            {
                // For prefab-made windows the flags are read from the provider's prefab, not from
                // the live instance.
                var wnd = wnds.ContainsKey(windowType) ? wnds[windowType] : WindowPrefabProvider.GetWindowById(windowType);
                // A modal dialog leaves the HUD flags as they were. Otherwise a pop-up or
                // buy-with-resources window sets only the confirm flag, a tutorial message only
                // the tutorial flag, and any other window sets modalMode from its isModal.
                if (!(windowType is ModalDialog))
                {
                    if (windowType is PopUp || windowType is BuyWithResources)
                    {
                        hud.modalModeConfirm = true;
                        hud.modalMode = false;
                    }
                    else
                    {
                        hud.modalMode = wnd.isModal;
                    }

                    if (windowType is TutorialMsg)
                    {
                        hud.modalMode = false;
                        hud.modalModeTutorial = true;
                        hud.modalModeConfirm = false;
                    }
                }

                overheadUIOn = !wnd.hideOverhead;
                if (OnWindowOpened_Callback != null)
                    OnWindowOpened_Callback(wnd.isModal, wnd.hideOverhead);

                if (OnWindowOpenedEvent != null)
                    OnWindowOpenedEvent(windowType, wnd);

                Sound.instance.WindowOpen();
                
                // Object.ToString gives the full type name, for example
                // "GalraLio.MyGym.View.UI.WindowTypes.RateUs", which is reported as "RateUs".
                Analytics.DetailedGameEvent("Window Open", "Window Name", windowType.ToString().Split('.').Last());
            }

            curType = windowType;

            CameraReaction();

            // The guard is released before OnWindowCloseEvent, so its handlers may open another
            // window; the event fires for the previous type even when the same type is shown
            // again.
            recursionShowGuard = false;

            if (oldType.IsNot<NoWindow>() && OnWindowCloseEvent != null)
                OnWindowCloseEvent(oldType);
        }

        public WindowType GetCurrentType()
        {
            return curType;
        }

        public void OnShowDefault()
        {
            // OnShow(null) would also call CloseWindows. The call here destroys them before the
            // HUD flags are reset. While OnShow is running, it decides which windows stay.
            if (!recursionShowGuard)
                CloseWindows();
            OnShow(null);
            hud.RequestUpdateHUD();
        }
        
        /// <summary>
        /// Hides one prefab-made type without going through OnShow: HUD flags are cleared unless it
        /// is a modal dialog, and the overhead canvas is turned back on.
        /// </summary>
        private void Close(WindowType type)
        {
            if (!(type is ModalDialog))
            {
                hud.modalMode = false;
                hud.modalModeTutorial = false;
                hud.modalModeConfirm = false;
            }
            overheadUIOn = true;
            //Нужно для закрытия окна перед переключением слоёв камер
            DOVirtual.DelayedCall(0.02f, () =>
            {
                // The loop walks the original list while removals go to a copy, since removing
                // from a list during enumeration throws; the copy then replaces the list.
                var destrList = openWindowsFromResources.ToList();
                foreach (var win in openWindowsFromResources)
                {
                    if (win.Type.Equals(type))
                    {
                        win.BeforeClose();
                        UnityEngine.Object.Destroy(win.gameObject);
                        destrList.Remove(win);
                    }
                }

                openWindowsFromResources = destrList;
                var camController = Camera.main?.GetComponent<CameraController>();
                if (camController != null) 
                    camController.states.windowOpened = false;
            });
        }

        /// <summary>
        /// Destroys every prefab-made window whose type differs from except's type, or every one
        /// not typed NoWindow when except is null. If except has CloseAllOnShow off, nothing is
        /// destroyed.
        /// </summary>
        private void CloseWindows(UIBaseView except = null)
        {
            if (except != null) 
                if(!except.CloseAllOnShow)
                    return;
            var exceptType = except?.Type ?? new NoWindow();

            WindowType GetExceptType()
            {
                switch (exceptType)
                {
                    default: return exceptType;
                }
            }

            var destrList = openWindowsFromResources.ToList();
            foreach (var win in openWindowsFromResources)
            {
                if (!win.Type.Equals(GetExceptType()))
                {
                    win.BeforeClose();
                    UnityEngine.Object.Destroy(win.gameObject);
                    destrList.Remove(win);
                }
            }
            openWindowsFromResources = destrList;
        }

        public void InitialShow()
        {
            OnShow(null);
        }
        
        /// <summary>
        /// The click goes to the registered window of the current type and to the first prefab-made
        /// instance of that type; when both exist, both receive it.
        /// </summary>
        public void OnBackgroundClick()
        {
            if (preventWindowClose) return;
            if (curType.IsNot<NoWindow>())
            {
                if (wnds.ContainsKey(curType))
                {
                    wnds[curType].OnBackgroundClick();
                }
                openWindowsFromResources.FirstOrDefault(window => window.Type.Equals(curType))?.OnBackgroundClick();
            }
        }

        private void CameraReaction()
        {
            var camController = Camera.main?.GetComponent<CameraController>();
            if (camController == null)
                return;

            // windowOpened is false for no window and for the four listed types, and true for any
            // other current type.
            camController.states.windowOpened =
                curType.IsNot<NoWindow>() &&
                curType.IsNot<VisitorQuests>() &&
                curType.IsNot<BuyWithResources>() &&
                curType.IsNot<GymCustomize>() &&
                curType.IsNot<SportsmansList>();
        }

        /// <summary>
        /// Only registered scene windows are affected; passing true turns their button handling
        /// off, while prefab-made instances keep theirs.
        /// </summary>
        public void SetIgnoreButtonHandlingMode(bool enabled)
        {
            foreach (var kvp in wnds)
            {
                kvp.Value.enableProcessButtonHandles = !enabled;
            }
        }
        public void PreventWindowClose(bool val)
        {
            this.preventWindowClose = val;
        }
        
        public struct TStates
        {
            public bool inEditMode { get; set; }
            public void Reset()
            {
                this.inEditMode = false;
            }
        }
    }
}
