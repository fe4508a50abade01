/*
 * Drives the level-up window: it fills a list of LevelUpUnlockItem entries, builds reward rows
 * into a separate container, and wires the double-reward, collect and close buttons. Awake must
 * run before RewardedVideoGUI, because it caches the double button's image that the method tints.
 * Background clicks are ignored; only the close button reaches the base background-click handling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Data;
using GalraLio.View.UI.Utils;
using GalraLio.Utils;
using UnityEngine.EventSystems;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.UI
{
 
    public class LevelUpView : UIBaseViewList<LevelUpUnlockItem>
    {
        public LevelUpReward RewardConfig
        {
            get
            {
                // Read on every access, so it reflects the current DataTables instance.
                return DataTables.instance.RewardedVideosPlacements.LevelUpReward;
            }
        }

        [EditorAssigned, SerializeField]
        private Button _btnDouble;
        [EditorAssigned, SerializeField]
        private Button _btnCollect;
        [EditorAssigned, SerializeField]
        private Button _btnClosed;
        [EditorAssigned, SerializeField]
        private Text _levelTextfield;
        [EditorAssigned, SerializeField]
        private Text _doubleCollectTextfield;
        [EditorAssigned, SerializeField]
        private Transform _resourceContainer;
        [EditorAssigned, SerializeField]
        private ScrollListLocker locker;
        [EditorAssigned, SerializeField]
        private Color _activeColor;
        [EditorAssigned, SerializeField]
        private Color _inactiveColor;
        private Image _image;

        public void ClearRewardContainer()
        {
            // Destroy is deferred to the end of the frame, so the old rows still count as children
            // until then.
            foreach (Transform child in _resourceContainer)
                Destroy(child.gameObject);
        }

        public override void OnBackgroundClick() { }

        public void CreateRewardResourceView(int amount, Sprite sprite = null)
        {
            // Zero or negative amounts add no row. With a sprite the row shows the icon and xN;
            // without one it shows N as coins.
            if (amount <= 0) return;
            var reward = InstantiatePrefab<LevelUpUnlockItem>(itemPrefab, _resourceContainer, "reward_item", 0.8f);
            if (sprite != null)
            {
                reward.SetResource(sprite, amount);
            }
            else
            {
                reward.Coins = amount;
            }
        }

        public void RewardedVideoGUI(bool status, UnityAction action = null)
        {
            // Unity's overloaded null check catches a destroyed view, so a late callback that
            // arrives after the window is gone does nothing.
            if (!this || this == null) return;
            _btnDouble.interactable = status;
            // Listeners are removed on every call so repeated calls never stack actions; a
            // disabled button ends up with no listener.
            _btnDouble.onClick.RemoveAllListeners();
            if (status)
            {
                _image.color = _activeColor;
                if (action != null) _btnDouble.onClick.AddListener(action);
            }
            else
            {
                _image.color = _inactiveColor;
            }
        }

        public int Level { set => _levelTextfield.text = value.ToString(); }

        public int MultiplierReward { set => _doubleCollectTextfield.text = Loc.Get("idDouble"); }

        public override WindowType Type => new LevelUp();

        protected new void Awake()
        {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
            _image = _btnDouble.gameObject.GetComponent<Image>();
            // Collect only hides the window. Close goes through the base background-click
            // behaviour, because this class overrides OnBackgroundClick with an empty body.
            _btnCollect.onClick.AddListener(Hide);
            _btnClosed.onClick.AddListener(Close);
        }

        void Close()
        {
            base.OnBackgroundClick();
        }

        protected override void OnShow()
        {
            // The locker stays on while the base show runs, scroll inertia is stopped and the
            // items root moves back to its origin, so the list opens at its start.
            locker.Locked = true;
            base.OnShow();
            GetComponentInChildren<ScrollRect>().StopMovement();
            itemsRoot.rectTransform().localPosition = Vector2.zero;
            locker.Locked = false;
        }
    }
}
