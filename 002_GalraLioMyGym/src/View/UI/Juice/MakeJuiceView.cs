/*
 * Drives the juice-making screen. Awake expands one recipe template into eight recipes and one
 * order template into six order slots, and SetOrders lays out the orders with their timers, skip
 * costs and unlock buttons. The screen also coordinates dragging a recipe onto the order area:
 * drag state lives in JuiceDragHandler's static fields, which OnDragBegin reads and OnDragEnd
 * clears, and callers wire drag and drop through SubscribeOnDrag and SubscribeOnDrop. While any
 * order is shown, Update asks the owner to refresh the orders every frame. OnClaimJuice flies a
 * copy of an order's icon to the storage button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.JuiceBar;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Juice
{
    [RequireComponent(typeof(UIGenericView))]
    public class MakeJuiceView :
        UIBaseView
    {
        [HideInInspector]
        public List<MakeJuiceOrderItemView> orderViews = new List<MakeJuiceOrderItemView>();

        public List<JuiceRecipeItemView> recipes = new List<JuiceRecipeItemView>();


        [HideInInspector]
        public int orderSlotsAvailable;

        [HideInInspector]
        public int orderSlotUnlockPrice;

        [HideInInspector]
        public Action UpdateOrdersCallback;

        [HideInInspector]
        public JuiceRecipeDetailsView recipeDetails;

        public Func<bool> storageButtonEnableGetter;

        [SerializeField]
        private CanvasGroup ordersCanvas;

        [SerializeField]
        private Image flyJuice;

        #region Properties
        public IReadOnlyList<JuiceOrderLogic> Orders
        {
            set {
                SetOrders(value);
            }
        }

        public Action onStorageClick
        {
            set {
                genericView.SetButtonCallback("btnStorageHud", value);
            }
        }
        #endregion Properties

        #region UIBaseView
        protected void Awake()
        {
            base.Awake();

            ordersCanvas = genericView.GetComponent<CanvasGroup>("orders");

            var originalRecipe = genericView.GetSubView("recipe1");

            recipes.Add(originalRecipe.GetComponent<JuiceRecipeItemView>());

            // Clones are named Recipe2 to Recipe8 and given aliases recipe2 to recipe8, so they
            // can be addressed like the template, giving eight recipes.
            for (int i = 2; i <= 8; ++i) {
                var clone = GameObject.Instantiate(originalRecipe.gameObject, originalRecipe.transform.parent);
                clone.name = "Recipe" + i;
                var cloneView = clone.GetComponent<JuiceRecipeItemView>();
                cloneView.genericView.alias = "recipe" + i;
                recipes.Add(cloneView);
            }

            var originalOrderView = genericView.GetSubView("order1");
            orderViews.Add(originalOrderView.GetComponent<MakeJuiceOrderItemView>());

            // Five clones with idx 1 to 5 join the template at idx 0, giving six order slots whose
            // list position matches idx.
            for (int i = 1; i < 6; ++i) {
                var orderView = GameObject.Instantiate(originalOrderView.gameObject, originalOrderView.transform.parent).GetComponent<MakeJuiceOrderItemView>();
                orderView.idx = i;
                orderViews.Add(orderView);
            }

            recipeDetails = GetComponentInChildren<JuiceRecipeDetailsView>();
            // Activating the details view here makes sure its Awake has built the ingredient slots
            // before Start hides it again.
            recipeDetails.turnOn = true;

            flyJuice = genericView.GetComponent<Image>("flyJuice");
        }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            recipeDetails.turnOn = false;
        }

        [UsedImplicitly]
        void Update()
        {
            // The first slot's icon is active only while at least one order is shown, so the
            // orders are refreshed every frame only then.
            if(orderViews[0].icon.gameObject.activeSelf) {
                if (UpdateOrdersCallback != null) {
                    UpdateOrdersCallback();
                }
                else {
                    Debug.LogError("MakeJuiceView UpdateOrdersCallback == NULL");
                }
            }
        }
        #endregion UIBaseView

        void SetOrders(IReadOnlyList<JuiceOrderLogic> list)
        {
            int orderCount = Math.Min(list.Count, orderSlotsAvailable);

            for (int i = 0; i < orderViews.Count; ++i) {
                orderViews[i].btnUnlock.gameObject.SetActive(i >= orderSlotsAvailable);
                // With 3 unlocked slots and 5 orders, orderCount is 3: views 0 to 2 show orders,
                // view 3 is shown with only the unlock button and price, and views 4 and 5 are
                // hidden.
                orderViews[i].gameObject.SetActive(i <= orderSlotsAvailable);
                orderViews[i].txtUnlockPrice.text = orderSlotUnlockPrice.ToString();
            }

            for (int i = 0; i < orderViews.Count; ++i) {

                var view = orderViews[i];
                view.icon.gameObject.SetActive(i < orderCount);
                view.btn.gameObject.SetActive(i < orderCount);
                view.transform.localScale = new Vector3(1f, 1f, 1f);

                if (i < orderCount) {
                    var order = list[i];
                    var type = list[i].Type;
                    float timeLeft = order.TimeLeft;

                    view.icon.sprite = Storable.GetIcon(type);
                    view.btnSkip.gameObject.SetActive(timeLeft > 0f);

                    if (timeLeft > 0f) {
                        // Only slot 0 shows a running order's countdown and skip cost, enlarged to
                        // 1.1; later running orders hide their timer, skip button and claim
                        // button.
                        if (i > 0) {
                            view.txtTimer = String.Empty;
                            view.btnSkip.gameObject.SetActive(false);
                            view.btn.gameObject.SetActive(false);
                        }
                        else {
                            view.txtTimer = PrintHelper.GetTimeString(order.Time.SecondsToFinish);
                            // A missing skip cost or bucks amount becomes 0, which the slot shows
                            // as free.
                            view.txtSkipCost = order.SkipCost?.FitBucks()?.Amount ?? 0;
                            view.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                        }
                    }
                    else {
                        view.txtTimer = Loc.Get("idReady");
                    }
                }
                else {
                    view.txtTimer = String.Empty;
                    view.btnSkip.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnShow()
        {
            OnUpdateContentOnShow_Callback?.Invoke();
            OnShow_Callback?.Invoke();
            OnShowHandler?.Invoke();

            var binder = FindObjectOfType<GUIRoot>().Binder;
            var tut = binder.GetInstance<Logic.Tutorial.LogicTutorial>();
            // The storage button is enabled only when no tutorial is running, and this is checked
            // once per show, not every frame.
            storageButtonEnableGetter = () => !tut.IsAnyTutorialRunning;

            genericView.SetActive("flyJuice", false);
            genericView.GetComponent<Button>("btnStorageHud").enabled = storageButtonEnableGetter();
        }

        public override WindowType Type
        {
            get {
                return new MakeJuice();
            }
        }

        public int GetIndexOfDraggable(GameObject obj)
        {
            for(int i = 0; i < recipes.Count; ++i) {
                if(recipes[i].imgObj == obj) {
                    return i;
                }
            }
            return -1;
        }

        public void SubscribeOnDrop(Action val)
        {
            // Assignment replaces any earlier callback, and only the first drop handler found,
            // inactive ones included, receives it.
            GetComponentInChildren<JuiceDropHandler>(true).OnDropCallback = val;
        }

        public void SubscribeOnDrag(Action begin, Action end)
        {
            // Every drag handler under this view, inactive ones included, gets the same begin and
            // end actions, replacing any earlier ones.
            foreach (var i in GetComponentsInChildren<JuiceDragHandler>(true)) {
                i.OnDragBeginCallback = begin;
                i.OnDragEndCallback = end;
            }
        }

        public void OnDragBegin(int index)
        {
            recipeDetails.turnOn = true;
            // Parenting the details view under the dragged item keeps it on the item while it
            // moves; itemBeingDragged must already be set.
            recipeDetails.transform.SetParent(JuiceDragHandler.itemBeingDragged.transform, false);
            recipeDetails.transform.localPosition = Vector3.zero;

            // For a recipe index, a placeholder frame takes the recipe's place in the layout and
            // the item's parent moves under Recepies, keeping its world position, so the item
            // leaves the layout while dragged; the frame check stops this from repeating.
            if (index >= 0 && !genericView.GetActive("EmptyFrame")) {
                genericView.SetActive("EmptyFrame", true);
                genericView.GetTransform("EmptyFrame").SetSiblingIndex(index);
                JuiceDragHandler.itemBeingDragged.transform.parent.SetParent(genericView.GetTransform("Recepies"), true);
            }
            ordersCanvas.blocksRaycasts = false;
        }

        public void OnDragEnd()
        {
            recipeDetails.turnOn = false;

            genericView.SetActive("EmptyFrame", false);

            // The item's parent goes back under itemsHolder at the saved sibling index, undoing
            // OnDragBegin's move, before the static drag state is cleared.
            if (JuiceDragHandler.itemDraggedIndex >= 0 && JuiceDragHandler.itemBeingDragged != null) {
                JuiceDragHandler.itemBeingDragged.transform.parent.SetParent(genericView.GetTransform("itemsHolder"), true);
                JuiceDragHandler.itemBeingDragged.transform.parent.SetSiblingIndex(JuiceDragHandler.itemDraggedIndex);
            }
            JuiceDragHandler.itemBeingDragged = null;
            ordersCanvas.blocksRaycasts = true;
            JuiceDragHandler.itemDraggedIndex = -1;
        }

        public void UpdateArrows(IEnumerable<JuiceOrderLogic> list)
        {
            int orderCount = Math.Min(list.Count(), orderSlotsAvailable);
            bool arrowAdded = false;

            for(int i = 0; i < orderViews.Count; ++i) {
                // Only the first empty unlocked slot gets an arrow, and only during a drag: with 4
                // unlocked slots and 2 orders, view 2 shows it.
                if(i >= orderCount && i < orderSlotsAvailable && !arrowAdded && JuiceDragHandler.itemBeingDragged != null) {
                    orderViews[i].orderArrowEnable = true;
                    arrowAdded = true;
                }
                else {
                    orderViews[i].orderArrowEnable = false;
                }
            }
        }

        public JuiceDragHandler GetDragHandler(int index)
        {
            return recipes[index].dragHandler;
        }

        public void OnClaimJuice(int index)
        {
            flyJuice.sprite = orderViews[index].icon.sprite;
            var go = flyJuice.gameObject;
            go.SetActive(true);
            go.transform.position = orderViews[index].transform.position;
            var target = genericView.GetTransform("btnStorageHud");
            // The icon copy moves from the claimed slot to the storage button over one second,
            // speeding up toward the end, and is hidden when it arrives.
            LeanTween.move(go, target, 1f).setEase(LeanTweenType.easeInCubic).setOnComplete(() => {
                go.SetActive(false);
            });
        }

        public void UpdateStorageInfo(int total, int capacity)
        {
            genericView.SetText("storageText", string.Format("{0}/{1}", total, capacity));
            // 30 of 120 gives the text 30/120 and a bar value of 0.25; a capacity of 0 makes the
            // float division infinite or NaN.
            genericView.SetSliderValue("storageBar", (float)total / (float)capacity);
        }
    }
}
