/*
 * Base for windows. Show tweens the window's scale from zero to one and notifies a window-manager
 * hook, while activation and the show/hide callbacks run only through ShowHideInternal. Close
 * buttons, the cancel event and a background-button release all lead to OnBackgroundClick, which
 * reports a user close and then calls Hide. One GUIRoot, found by name once and shared by every
 * view, supplies the default tween settings and the window-close blocking. Static helpers
 * instantiate named prefabs, center a scroll view on an item and locate the default items
 * container.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Base
{
    [DisallowMultipleComponent]
    public abstract class UIBaseView : UIGenericMonoBehaviour, ICancelHandler, IWindowTypeProvider
    {
        public bool isModal;
        public bool autoBindCloseButton = true;
        
        public bool hideOverhead;
        
        
        [HideInInspector]
        public bool enableProcessButtonHandles = true;
        
        public UnityEngine.Events.UnityEvent OnShowHandler;
        public UnityEngine.Events.UnityEvent OnHideHandler;
        
        public Action OnShow_WndManager;
        public Action OnHide_WndManager;
        
        public Action OnShow_Callback;
        public Action OnHide_Callback;
        public Action OnUpdateContentOnShow_Callback;
        public Action OnClosedByUserClick_Callback;
        
        public event Action onShowByCityClick;

        public abstract WindowType Type { get; }

        /// <summary>
        /// Reads activeSelf, so a window whose own object is active reports visible even while a
        /// parent is inactive.
        /// </summary>
        public bool isVisible
        {
            get { return gameObject.activeSelf; }
        }

        #region Windows configuration

            public virtual bool CloseAllOnHide
            {
                get { return true; }
            }

            public virtual bool CloseAllOnShow
            {
                get { return true; }
            }

        #endregion
        
        
        /// <summary>
        /// Static, so the scene lookup runs once and all views share the cached GUIRoot; once that
        /// object is destroyed it compares as null, and the next access looks it up again.
        /// </summary>
        private static GUIRoot guiRoot_;
        
        protected GUIRoot guiRoot
        {
            get
            {
                if (guiRoot_ != null)
                    return guiRoot_;
                guiRoot_ = GameObject.Find("_GUIRoot").GetComponent<GUIRoot>();
                return guiRoot_;
            }
        }
        
        public void PreventWindowClose(bool val)
        {
            guiRoot.windows.PreventWindowClose(val);
        }

        #region MonoBehaviour lifetime

        protected virtual void Awake()
        {
            if (autoBindCloseButton)
                BindCloseButton();
        }

        protected virtual void Start()
        {
            var inputHandler = GetComponent<ButtonInputHandler>();
            // Lets a ButtonInputHandler on the window act as a background button; its releases are
            // ignored while enableProcessButtonHandles is false.
            if (inputHandler)
                inputHandler.onButtonUp.AddListener(() =>
                {
                    if (enableProcessButtonHandles)
                        OnBackgroundClick();
                });
        }

        [UsedImplicitly]
        public void ShowByCityClick()
        {
            onShowByCityClick?.Invoke();
        }
        
        #endregion
        public void Show()
        {
            Show(true);
        }
        
        public virtual void Show(bool show)
        {
            Debug.Log($"Show {show}");
            if (show)
            {
                OnShow_WndManager?.Invoke();

                // Scale is set to zero after the hook runs and then tweened back to one. A Window
                // component's own tween type wins over the GUIRoot default, and notUsed makes the
                // duration zero, so the window appears at once.
                RectTransform objTrans = gameObject.GetComponent<RectTransform>();
                objTrans.localScale = Vector3.zero;

               var wind = GetComponent<Window>();
                LeanTweenType tType;
                if (wind == null || !wind.TweenType.HasValue)
                    tType = guiRoot.windowOpeningType;
                else tType = wind.TweenType.Value;

                LeanTween.scale(objTrans, Vector3.one, tType == LeanTweenType.notUsed ? 0 : guiRoot.windowOpeningTime)
                         .setEase(tType);
            }
            else
            {
                // Hiding only invokes the manager hook; deactivation and OnHide happen when
                // ShowHideInternal(false) is called.
                OnHide_WndManager?.Invoke();
            }
        }

        public void ShowHideInternal(bool show)
        {
            // Acts only on a real change of active state, so repeated calls do not fire OnShow or
            // OnHide again.
            if (gameObject.activeSelf != show)
            {
                gameObject.SetActive(show);
                                    if (show)
                                        OnShow();
                                    else
                                        OnHide();
            }
        }

        public void Hide()
        {
            Show(false);
        }

        public virtual void OnBackgroundClick()
        {
            Debug.Log("Background click!");
            // The user-close callback runs before Hide, while the window is still open.
            OnClosedByUserClick_Callback?.Invoke();
            Hide();
        }

        protected void BindCloseButton()
        {
            // Binds every descendant named BtnClose, and also the generic-view item registered
            // under the alias btnClose.
            var bts = transform.FindDeepChilds("BtnClose");
            foreach (var item in bts)
            {
                var btn = item.GetComponent<Button>();
                btn.onClick.AddListener(OnBackgroundClick);
            }

            if (genericView != null && genericView.itemsDic.ContainsKey("btnClose"))
                genericView.SetButtonCallback("btnClose", OnBackgroundClick);
        }

        protected virtual void OnShow()
        {
            // The content refresh runs first, then the code callback, then the inspector event, so
            // the later listeners see updated content.
            OnUpdateContentOnShow_Callback?.Invoke();
            OnShow_Callback?.Invoke();
            OnShowHandler?.Invoke();
        }

        protected virtual void OnHide()
        {
            OnHide_Callback?.Invoke();
            OnHideHandler?.Invoke();
        }

        #region ICancelHandler implementation

            void ICancelHandler.OnCancel(BaseEventData eventData)
            {
                Debug.Log("OnCancel");
                Hide();
            }

        #endregion

        #region Utils

            #region Instantiate prefab

        public static GameObject InstantiatePrefab(GameObject prefab, Transform parent, string name, float scale = 1f)
        {
            var go = Instantiate(prefab);
            go.transform.SetParent(parent, false);
            go.transform.localScale = Vector3.one * scale;
            go.name                 = name;
            return go;
        }

        public static T InstantiatePrefab<T>(GameObject prefab, Transform parent, string name, float scale = 1f)
        {
            // A null prefab is only logged and instantiation still proceeds; the new object's
            // UIGenericView and UIGenericViewItem, when present, get the given name as their
            // alias.
            if (prefab == null)
                Debug.LogErrorFormat("UIBaseView : can't instantiate prefab '{1}' on parent '{0}'.",
                    parent.name, name);

            var go              = InstantiatePrefab(prefab, parent, name, scale);
            var genericView     = go.GetComponent<UIGenericView>();
            if (genericView != null)
                genericView.alias = name;
            var genericViewItem = go.GetComponent<UIGenericViewItem>();
            if (genericViewItem != null)
                genericViewItem.alias = name;

            return go.GetComponent<T>();
        }

        #endregion

        #region Center

        public void CenterScrollToItem(RectTransform obj)
        {
            var scroll = GetComponentInChildren<ScrollRect>();
            if (scroll)
            {
                var scrollTrans = scroll.transform as RectTransform;
                // Worked example: with 10 children the offset is 1/10/1.15 ≈ 0.087. With
                // anchorMin.y 0, item anchoredPosition.y -200 and sibling index 5, pos = 200 + 0.5
                // = 200.5, which divided by 1000 is 0.2005, and 1 - 0.2005 + 0.087 gives about
                // 0.887 after clamping.
                var contentOffset = 1f / scroll.content.transform.childCount / 1.15f;

                var pos = scrollTrans.anchorMin.y - obj.anchoredPosition.y;
                pos += (float)obj.transform.GetSiblingIndex() / scroll.content.transform.childCount;
                pos /= 1000f;
                pos = Mathf.Clamp01(1f - pos + contentOffset);
                ScrollToNormalizedPos(pos);
            }
        }

        private void ScrollToNormalizedPos(float normalizedPosition)
        {
            var scroll = GetComponentInChildren<ScrollRect>();
            if (scroll == null)
            {
                Debug.LogError("ScrollToNormalizedPos : no ScrollRect found");
                return;
            }

            // A scroll that allows both directions is moved only vertically.
            if (scroll.vertical)
                scroll.verticalNormalizedPosition = normalizedPosition;
            else
                scroll.horizontalNormalizedPosition = normalizedPosition;
        }

        #endregion

        protected Transform DefaultItemsRoot()
        {
            // Prefers the generic view's items entry; otherwise it walks the fixed Items/Scroll
            // View/Viewport/Content path.
            if (genericView != null)
            {
                var pack = genericView.GetTransform("items", true);
                if (pack != null)
                    return pack;
            }
            return transform.Find("Items").Find("Scroll View").Find("Viewport").Find("Content");
        }

        #endregion
    }
}
