/*
 * Drives the Christmas tree in the scene. A coroutine asks the handler provider every second. When
 * the handler type changes, it rewires the handler, sets the jump animation and swaps the overhead
 * icon, whose taps go to the current handler. On game start, collected gifts are rebuilt on the
 * tree through the restorer FSM. GiveAvailableGifts fills a list that FetchGift hands out from the
 * front.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI.OverheadUI;
using HutongGames.PlayMaker;
using JetBrains.Annotations;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.InspectorHelpers;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class TreeView : strange.extensions.mediation.impl.View
    {
        [UsedImplicitly]
        [SerializeField]
        [EditorAssigned]
        public Transform iconAnchor;

        [Inject]
        public GameStarted GameStarted { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowRequestSignal { get; set; }

        [Inject]
        public TreeHandlerProvider TreeHandlerProvider { get; set; }

        [Inject]
        public IXmasLogic XmasLogic { get; set; }

        [Inject]
        public XmasConfig XmasConfig { get; set; }

        [Inject]
        public XmasTimeline XmasTimeline { get; set; }

        [Inject]
        public IAnalytics Analytics { get; set; }

        [SerializeField]
        [EditorAssigned]
        protected PlayMakerFSM giftSpawner;

        [SerializeField]
        [EditorAssigned]
        protected PlayMakerFSM giftRestorer;

        [SerializeField]
        [EditorAssigned]
        protected Animator treeAnimator;

        /// <summary>
        /// Must hold an entry for every icon state a handler can report other than NoIcon, or the
        /// First lookup in UpdateState throws.
        /// </summary>
        [ReorderableList]
        [SerializeField]
        [EditorAssigned]
        protected List<TreeStateOverheadIcon> overheadIcons;
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public OverheadIconInstanceHolder<OverheadUIIcon> iconHolder { get; private set; }
        private List<Gift> availableGifts = new List<Gift>();

        protected override void Start()
        {
            base.Start();
            // The restore runs only on the first dispatch; OnDestroy removes the listener in case
            // the game never started.
            GameStarted.AddOnce(OnGameStarted);
            StartCoroutine(StateCheck());
        }

        private void OnGameStarted(bool isInitialSave)
        {
            var placedGifts = XmasLogic.GetAllCollectedGifts();
            if (!placedGifts.Any()) return;

            //Do not restore gifts on the tree if the tree doesn't shown up
            var showTreeAndSanta = XmasTimeline.ItsTimeToShowXmasTreeAndSanta;
            if(!showTreeAndSanta) return;

            var vars = giftRestorer.FsmVariables;
            vars.GetFsmInt("GiftToRestore").Value = placedGifts.Count;

            // Writes position, rotation and view id for at most GiftsLimit gifts. For example, 12
            // collected gifts with a limit of 10 fill indices 0 to 9, and the FSM arrays must
            // already be at least that long.
            for (int i = 0; i < Mathf.Min(placedGifts.Count, XmasConfig.GiftsLimit); i++)
            {
                var gift = placedGifts[i];
                ((object[])vars.GetFsmArray("GiftPosV3Array").Values)[i] = gift.Position;
                ((object[])vars.GetFsmArray("GiftRotV3Array").Values)[i] = gift.Rotation;
                ((object[])vars.GetFsmArray("GiftType").Values)[i] = gift.ViewId;
            }
            giftRestorer.SendEvent("RESTORE");
        }

        private IEnumerator StateCheck()
        {
            // Unity's destroyed-object check ends the loop once the tree is gone.
            while (gameObject)
            {
                UpdateState();
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Null until the first UpdateState. Because Equals returns false for null, the first call
        /// always builds a handler and icon.
        /// </summary>
        private TreeHandler currentHandler;

        private void UpdateState()
        {
            TreeHandler newHandler = TreeHandlerProvider.GetHandler();

            // Same handler type means same state, so the icon and animation are left as they are.
            if (newHandler.Equals(currentHandler))
            {
                return;
            }
            currentHandler = newHandler;

            // The provider doesn't set these references, so they are supplied here before any tap
            // reaches the handler.
            currentHandler.TreeView = this;
            currentHandler.XmasLogic = XmasLogic;
            currentHandler.WindowRequestSignal = WindowRequestSignal;

            treeAnimator.SetBool("PineTreeJump", currentHandler.TreeShouldJump);
            var iconType = currentHandler.OverheadIconType;
            // The old icon is cleaned up before the NoIcon check, so switching to a NoIcon state
            // removes it.
            iconHolder?.Cleanup();
            if (iconType == XmasTreeIcon.NoIcon)
            {
                return;
            }
            var newIconHolder = new OverheadIconInstanceHolder<OverheadUIIcon>(overheadIcons.First(icon => icon.State == iconType).Prefab, null, false)
            {
                icon =
                {
                        worldPositionProvider = new FixedWorldPositionProvider(iconAnchor.position, true)
                }
            };

            newIconHolder.instance.gameObject.GetComponent<Button>().onClick.AddListener(TapOnTree);
            newIconHolder.instance.gameObject.SetActive(true);
            // The new icon pops in, scaling from zero to full size over half a second with an
            // overshooting ease.
            LeanTween.scale(newIconHolder.instance.gameObject, Vector3.one, 0.5f).setFrom(Vector3.zero).setEase(LeanTweenType.easeOutBack);
            this.iconHolder = newIconHolder;
            currentHandler.Icon = newIconHolder.icon;
        }

        public void TapOnTree()
        {
            // Refreshes first so the tap is handled for the current state, not one up to a second
            // old.
            UpdateState();
            currentHandler.TapOnTree();
        }

        public void GiveAvailableGifts()
        {
            availableGifts = XmasLogic.GetAvailableGifts();
            // The spawner FSM is told how many gifts to add, and the analytics event records that
            // count with the player's level.
            giftSpawner.FsmVariables.GetFsmInt("AddGift").Value = availableGifts.Count;
            giftSpawner.SendEvent("ADD N GIFTS");
            Analytics.GameEvent("ChristmasCollectGift",
                new GameEventParam("Level", PlayerProfile.level), 
                new GameEventParam("GiftsAmount", availableGifts.Count));
        }

        public Gift FetchGift()
        {
            // Returns null once the list is empty.
            if (!availableGifts.Any()) return null;
            var result = availableGifts[0];
            availableGifts.RemoveAt(0);
            return result;
        }

        public void GiveFriendGift()
        {
            giftSpawner.SendEvent("ADD GIFT");
            Analytics.GameEvent("ChristmasSendGift");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameStarted?.RemoveListener(OnGameStarted);
        }
    }
}
