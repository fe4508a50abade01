/*
 * Shows one reusable popup for confirmations and warnings. Each public OnXxx method first calls
 * DisableAll to reset every element and both callbacks, then Show, then turns on its own icon,
 * texts and buttons and records the dialog kind in curType. DisableAll clears OnConfirm and
 * OnCancel, so callers must assign those delegates after calling an OnXxx method, not before.
 * Button presses go to OnConfirmClick and OnCancelClick. Each handler takes its delegate out of
 * the field before invoking it, so a second press or the hide callback cannot run it again.
 * Escape, checked in Update, goes through the same cancel path.
 */
using System;
using GalraLio;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Popup window that reaches all of its visible elements by name through genericView.
    /// </summary>
    public class ConfirmWnd : UIBaseView
    {
        /// <summary>
        /// Assigned in Awake from the instantiated wall/floor prefab, so it is hidden from the
        /// Inspector but stays public for other code.
        /// </summary>
        [HideInInspector] 
        public ShopScrollViewItemWallFloor wallFloorHasPaint;
        /// <summary>
        /// Price list filled by SetPrice and emptied by DisableAll, so a price shows only for the
        /// dialog call that set it.
        /// </summary>
        [SerializeField, JetBrains.Annotations.EditorAssigned] protected Components.CurrenciesListView currencies;   
        /// <summary>
        /// Instantiated once in Awake under the wallFloorIcon element.
        /// </summary>
        public GameObject wallFloorPrefab;

        
        /// <summary>
        /// Kind of the dialog now shown. Invalid means DisableAll has reset the window and no OnXxx
        /// call has followed. OnConfirmClick reads it to decide when to hide.
        /// </summary>
        public enum ConfirmTypes
        {
            Invalid, CannotExpand, ResourceNE, Paint, Sell, Buy, MoneyNE, Reward, StorageNE, Custom
        }
        
        /// <summary>
        /// These write-only properties forward to genericView by element name. Nothing is cached
        /// here, so a shown value can only be read back from the UI.
        /// </summary>
        private bool btnOkOn
        {
            set { genericView.SetActive("btnConfirm", value); }
        }

        private bool btnCancelOn
        {
            set { genericView.SetActive("btnCancel", value); }
        }

        private string btnConfirmText
        {
            set { genericView.SetText("btnConfirmText", value); }
        }

        private string btnCancelText
        {
            set { genericView.SetText("btnCancelText", value); }
        }

        private string header
        {
            set { genericView.SetText("header", value); }
        }

        private string description
        {
            set { genericView.SetText("description", value); }
        }

        private bool bucksIcon
        {
            set { genericView.SetActive("BucksIcon", value); }
        }

        private string bucksText
        {
            set { genericView.SetText("Bucks_Text", value); }
        }

        private GameObject object3d
        {
            get { return genericView.GetGameObject("object3d"); }
        }
   
        /// <summary>
        /// One-shot callbacks. DisableAll and both button handlers clear them, so they must be
        /// reassigned after each OnXxx call.
        /// </summary>
        public Action OnCancel, OnConfirm;
        private ConfirmTypes curType = ConfirmTypes.Invalid;
        /// <summary>
        /// Read-only view of curType, letting outside code tell which dialog is up.
        /// </summary>
        public ConfirmTypes CurType
        {
            get { return curType; }
        }

        protected void Awake()
        {
            base.Awake();
            // The wall/floor item is built once here, not per dialog.
            var holder = genericView.GetTransform("wallFloorIcon");
            GameObject wallFloor = InstantiatePrefab(wallFloorPrefab, holder, "WallFloor", 0.6f);
            wallFloorHasPaint = wallFloor.GetComponent<ShopScrollViewItemWallFloor>();
            genericView.SetButtonCallback("btnCancel", OnCancelClick);
            genericView.SetButtonCallback("btnConfirm", OnConfirmClick);
            // Runs when the window hides. A pending OnCancel counts as a cancellation and is
            // cleared so it fires only once. OnConfirmClick nulls OnCancel before hiding, so a
            // confirmed dialog does not also report cancel.
            OnHide_Callback = () =>
            {
                if (OnCancel != null)
                {
                    OnCancel();
                    OnCancel = null;
                }
            }; 
        }

        public override WindowType Type
        {
            // A new PopUp instance is returned on each read.
            get { return new PopUp(); }
        }

        /// <summary>
        /// Resets the window to a blank state before each dialog. It deactivates every direct
        /// child, empties the currency list, clears texts, callbacks and curType, and restores the
        /// default cancel label.
        /// </summary>
        private void DisableAll()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }

            currencies.Clear();
            
            btnConfirmText = string.Empty;
            btnCancelOn = false;

            header = string.Empty;
            description = string.Empty;

            // After the blanket deactivation, the shared elements are set up again by name. The
            // children of icons stay hidden, so each dialog turns on only its own icon.
            genericView.SetActive("header");
            genericView.SetActive("description");
            genericView.SetActive("icons");
            genericView.HideChildren("icons");
            genericView.SetActive("Bucks_Text");
            genericView.SetActive("levelInfo", false);
            // Default cancel label; OnCustom may replace it afterwards.
            btnCancelText = Loc.Get("idCancel");
            OnConfirm = null;
            OnCancel = null;
            curType = ConfirmTypes.Invalid;

            bucksIcon = false;
            bucksText = "";
        }
        
        public void OnCannotExpandConfirm(CannotExpandReason reason, int needLevel)
        {
            DisableAll();
            Show();

            header = Loc.Get("Expand.Unavailable.Header");
            // The key is built from the enum name, so reason LevelRequired reads
            // Expand.LevelRequired.Message.
            description = Loc.Get("Expand." + reason + ".Message");

            switch (reason)
            {
                // Only a level requirement shows needLevel; every other reason ignores it.
                case CannotExpandReason.LevelRequired:
                    genericView.SetText("levelInfoText", needLevel.ToString());
                    genericView.SetActive("levelInfo");
                    break;

                default:
                    genericView.SetActive("levelInfo", false);
                    break;
            }

            genericView.SetActive("expandIcon");

            // Only the close button is turned on; cancel stays off from DisableAll.
            btnOkOn = true;
            btnConfirmText = Loc.Get("idClose");
            curType = ConfirmTypes.CannotExpand;
        }

        /// <summary>
        /// Lists up to four price entries in slots res0 to res3, with coins first when present.
        /// </summary>
        public void OnNeedResources(ItemPrice price)
        {
            DisableAll();
            Show();

            header = Loc.Get("confirmNotEnoughRes");

            var infoView = genericView.IsolateSubView("needResources");
            infoView.HideItems();

            // Next free slot. Coins take slot 0 when present, so resources then start at 1.
            var resIndex = 0;

            {
                var coins = price.Coins();

                if (coins != null)
                {
                    var holderName = "res" + resIndex;
                    var iconName = "res" + resIndex + "_icon";
                    var textName = "res" + resIndex + "_text";

                    infoView.SetActive(holderName);
                    infoView.SetActive(iconName);
                    infoView.SetActive(textName);

                    infoView.SetSprite(iconName, SingletonResource<GUICollections>.instance.GetSpriteCoins());
                    infoView.SetText(textName, coins.Amount.ToString());

                    resIndex += 1;
                }
            }

            // With coins plus five resources, res0 gets coins and res1 to res3 get the first three
            // resources. The loop stops when resIndex reaches 4. Without coins, resources fill
            // res0 to res3.
            foreach (var res in price.Resources)
            {
                var holderName = "res" + resIndex;
                var iconName = "res" + resIndex + "_icon";
                var textName = "res" + resIndex + "_text";

                infoView.SetActive(holderName);
                infoView.SetActive(iconName);
                infoView.SetActive(textName);

                infoView.SetSprite(iconName, Storable.GetIcon(res.Type));
                infoView.SetText(textName, res.Amount.ToString());

                resIndex += 1;

                if (resIndex >= 4)
                    break;
            }

            btnOkOn = true;
            btnConfirmText = Loc.Get("idOk");
            curType = ConfirmTypes.ResourceNE;
        }

        /// <summary>
        /// Wraps the single currency as an ItemPrice so SetPrice can show it and turn on both
        /// buttons.
        /// </summary>
        public void OnSellConfirm(ICurrency price, string header, string message)
        {
            DisableAll();
            Show();

            this.header = header;
            description = message;
            genericView.SetActive("sellIcon");
            SetPrice(new ItemPrice(price, 0));

            curType = ConfirmTypes.Sell;
        }

        public void OnBuyConfirm(Cost price, string header, string message, Sprite customIcon = null)
        {
            DisableAll();
            Show();

            this.header = header;
            description = message;

            // A custom icon takes precedence; otherwise the icon follows the cost type.
            if (customIcon != null)
            {
                genericView.SetActive("customIcon");
                genericView.GetComponent<Image>("customIcon").sprite = customIcon;
            }
            else
            {
                if (price.type == Cost.CostType.CoinsOnly)
                {
                    genericView.SetActive("coinsIcon");
                }
                else if (price.type == Cost.CostType.BucksOnly || price.type == Cost.CostType.ResourcesAndCoins)
                {
                    genericView.SetActive("bucksIcon");
                }
                else
                {
                    // Any other cost type gets no icon, only an error log, and the dialog still
                    // shows with its price.
                    Debug.LogError("Wrong price type " + price.type);
                }
            }

            SetPrice(price.ToItemPrice());

            curType = ConfirmTypes.Buy;
        }
        
        public void OnNeedMoney(ItemPrice price)
        {
            // Resource-only shortfalls go to OnNeedResources, which lists each resource. The early
            // return skips a second DisableAll and Show.
            if (price.IsResourcesOnly())
            {
                OnNeedResources(price);
                return;
            }
            
            DisableAll();
            Show();

            if (price.IsCoinsOnly())
            {
                header = Loc.Get("confirmNotEnoughCoins");
                description = Loc.Get("confirmMoreCoins");
                genericView.SetActive("coinsIcon");
            }
            else
            {
                header = Loc.Get("confirmNotEnoughBucks");
                description = Loc.Get("confirmMoreBucks");
                genericView.SetActive("bucksIcon");
            }
            
            btnOkOn = true;
            btnCancelOn = true;
            btnConfirmText = Loc.Get("idAdd");

            curType = ConfirmTypes.MoneyNE;
        }
        
        /// <summary>
        /// Same content as the bucks branch of OnNeedMoney, for callers without a price.
        /// </summary>
        public void OnBucksNeeded()
        {
            DisableAll();
            Show();

            header = Loc.Get("confirmNotEnoughBucks");
            description = Loc.Get("confirmMoreBucks");
            genericView.SetActive("bucksIcon");
            
            btnOkOn = true;
            btnCancelOn = true;
            btnConfirmText = Loc.Get("idAdd");

            curType = ConfirmTypes.MoneyNE;
        }

        /// <summary>
        /// Shared by the sell, buy and priced custom dialogs. It turns on both buttons, fills the
        /// currency list and blanks the confirm label.
        /// </summary>
        private void SetPrice(ItemPrice price)
        {
            btnOkOn = true;
            btnCancelOn = true;
            
            currencies.Show(price.Currencies);

            btnConfirmText = "";
        }

        /// <summary>
        /// Only the collect button shows. The reward count is written into Bucks_Text beside the
        /// bucks icon.
        /// </summary>
        public void OnAdReward(int count)
        {
            DisableAll();
            Show();

            genericView.SetActive("adIcon");

            header = Loc.Get("confirmThankYou");
            description = Loc.Get("confirmCollectReward");

            btnOkOn = true;
            bucksIcon = true;
            bucksText = count.ToString();

            btnConfirmText = Loc.Get("idCollect");

            curType = ConfirmTypes.Reward;
        }
        
        /// <summary>
        /// Offers upgrade as the confirm action, with cancel also available.
        /// </summary>
        public void OnStorageNotEnough()
        {
            DisableAll();
            Show();

            genericView.SetActive("storageIcon");

            header = Loc.Get("confirmStorageFullHeader");
            description = Loc.Get("confirmStorageFullmsg");

            btnOkOn = true;
            btnConfirmText = Loc.Get("idUpgrade");
            btnCancelOn = true;

            curType = ConfirmTypes.StorageNE;
        }
        
        /// <summary>
        /// General dialog. A null or empty okButtonText falls back to idOk. A null cancelButtonText
        /// keeps the idCancel label set by DisableAll. A level above zero shows the level badge,
        /// while the default -1 leaves it hidden.
        /// </summary>
        public void OnCustom(string header, string text, 
            string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level = -1, 
            Sprite customIcon = null)
        {
            if (string.IsNullOrEmpty(okButtonText))
                okButtonText = Loc.Get("idOk");
            
            DisableAll();
            Show();

            if (customIcon != null)
            {
                genericView.SetActive("customIcon");
                genericView.GetComponent<Image>("customIcon").sprite = customIcon;
            }
            else
            {
                genericView.SetActive("genericIcon");
            }
            
            // DisableAll has already hidden levelInfo, so zero or negative levels need no branch.
            if (level > 0)
            {
                genericView.SetActive("levelInfo");
                genericView.SetText("levelInfoText", level.ToString());
            }

            this.header = header;
            description = text;

            btnOkOn = true;
            btnConfirmText = okButtonText;
            
            // Only null keeps the default; an empty string still replaces the label.
            if (cancelButtonText != null)
                btnCancelText = cancelButtonText;
            btnCancelOn = cancelOn;

            curType = ConfirmTypes.Custom;
        }

        public void OnCustom(ItemPrice price, string header, string text, 
            string okButtonText = null, bool cancelOn = false, string cancelButtonText = null, int level = -1)
        {
            // SetPrice runs after the text overload, because that overload's DisableAll would
            // otherwise empty the currency list again.
            OnCustom(header, text, okButtonText, cancelOn, cancelButtonText, level, null);
            SetPrice(price);
        }

        /// <summary>
        /// cancelText is a localization key, looked up here.
        /// </summary>
        public void OnCannotAddSportsmen(string cancelText = "idKick")
        {
            OnCustom(
                Loc.Get("confirmCantAddPro"),
                Loc.Get("confirmBenchFull"), 
                Loc.Get("idUpgrade"), 
                true, 
                Loc.Get(cancelText));
            
            // Hides the children of icons, then shows sportsmenCoins.
            genericView.HideChildren("icons");
            genericView.SetActive("sportsmenCoins");
        }
        

        /// <summary>
        /// The delegate is taken out of its field first, so the hide callback cannot invoke it
        /// again. When a cancel handler exists, it is called instead of Hide, and that handler
        /// decides whether the window closes.
        /// </summary>
        private void OnCancelClick()
        {
            var onCancel = OnCancel;
            OnCancel = null;
            OnConfirm = null;
            
            if (onCancel != null)
            {
                onCancel();
            }
            else
            {
                Hide();
            }
        }

        private void OnConfirmClick()
        {
            var onConfirm = OnConfirm;
            OnConfirm = null;
            OnCancel = null;
            
            // Sell and Paint dialogs are not hidden before the callback. For Sell, Hide comes
            // after the callback, so the callback runs while the window is still up. Every other
            // type hides first and then runs the callback.
            var sellType = curType == ConfirmTypes.Sell;
            var isTypePaint = curType == ConfirmTypes.Paint;
            
            if (!sellType && !isTypePaint)
                Hide();

            if (onConfirm != null)
                onConfirm();
            
            // Not to break delegates on confirm on non-successful operations
            if (sellType && !isTypePaint)
                Hide();
        }
        
        private void Update()
        {
            // GetKeyDown is true only on the frame the key is pressed, so holding it cancels once.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape takes the cancel path even when the cancel button is not shown.
                OnCancelClick();
            }
        }
    }
}
