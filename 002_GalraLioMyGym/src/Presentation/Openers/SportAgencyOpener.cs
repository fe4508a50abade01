/*
 * Opens the sport agency view, or a locked-feature window, from a city object and from an overhead
 * icon on the object tagged "SportAgency". When the game starts, PrepareClickHandler builds the
 * icon under that object's "icon_attachment" child. It also subscribes to level-up and room-size
 * changes, and both refresh whether the icon is shown. Clicks on the icon go through TryClick, so
 * they meet the same mode checks as clicks on the object.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers
{
    public class SportAgencyOpener : FeatureOpener
    {
        public static readonly string sportAgencyTag = "SportAgency";
        private static readonly string iconAttachmentObjectName = "icon_attachment";
        public SingleActionIcon.Holder overheadIcon;

        [Inject] public LogicSportAgency LogicSportAgency { get; set; }
        [Inject] public LogicTutorial LogicTutorial { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public LevelUpSignal LevelUpSignal { get; set; }

        protected override void PrepareClickHandler()
        {
            base.PrepareClickHandler();

            // If the tagged object or its attachment child is missing, no icon is made, but the
            // subscriptions below are still added.
            if (overheadIcon != null)
            {
                var obj = GameObject.FindGameObjectWithTag(sportAgencyTag);
                if (obj != null)
                {
                    var iconAttachment = obj.transform.Find(iconAttachmentObjectName);
                    if (iconAttachment != null)
                    {
                        overheadIcon.Instantiate(this);
                        overheadIcon.instance.onClick.AddListener(OnOverheadUiClick);
                        overheadIcon.icon.worldPositionProvider = new View.UI.OverheadUI.FixedWorldPositionProvider(iconAttachment.position);

                        var overheadData = new OverheadUIDataBuildings {state = OverheadUIDataBuildings.State.SportAgency};
                        overheadData.ApplyData(overheadIcon.instance);

                        UpdateOverheadUi();
                    }
                }
            }
            else
            {
                Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
            }

            LevelUpSignal.AddListener(OnLevelUp);
            LogicSportAgency.onRoomSizeUpdated += OnRoomUpdated;
        }

        private void OnLevelUp(int level)
        {
            UpdateOverheadUi();
        }

        private void OnOverheadUiClick()
        {
            TryClick();
        }

        private void OnRoomUpdated(Logic.Rooms.Room _)
        {
            UpdateOverheadUi();
        }

        private void UpdateOverheadUi()
        {
            if (overheadIcon != null && overheadIcon.icon != null)
            {
                // The icon shows only while the feature is usable. A locked agency keeps it hidden
                // until a level-up or room change makes it usable.
                overheadIcon.icon.gameObject.SetActive(LogicSportAgency.CanUseMyFeature.CanUse);
            }
        }

        protected override void OnClick(BaseEventData arg)
        {
            // Clicks do nothing while the club is in edit mode, or while any tutorial other than
            // the sport agency one is running.
            if (LogicSportAgency.isClubInEditMode)
				return;

			if (LogicTutorial.IsAnyTutorialRunning && !LogicSportAgency.isSportAgencyTutorialRunning)
				return;

            var canUseResult = LogicSportAgency.CanUseMyFeature;
            // Locked results open the locked window with a message. DependencyLocked uses a fixed
            // text, while LockedNeededLevel passes the required level, for example 8, into the
            // localized text. Any other result type throws.
            switch (canUseResult.Type)
            {
                case CanUseFeatureResult.ResultType.DependencyLocked:
                    WindowWithOptionsRequest.Dispatch(new SportAgencyLocked(), new FeatureLockedWindowOptions() {Description = Loc.Get("sportAgencyUnlockMsg")});
                    break;
                case CanUseFeatureResult.ResultType.LockedNeededLevel:
                    WindowWithOptionsRequest.Dispatch(new SportAgencyLocked(), new FeatureLockedWindowOptions() {Description = Loc.Get("sportAgencyUnlockLVL", canUseResult.Level)});
                    break;
                case CanUseFeatureResult.ResultType.CanUse:
                    // The presentation is looked up in the scene on each click.
                    FindObjectOfType<PresentationSportAgency>().ShowView();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The null-conditional keeps teardown from throwing when the signal was never
            // injected.
            LevelUpSignal?.RemoveListener(OnLevelUp);
        }
    }
}
