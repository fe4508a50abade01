/*
 * Runs the Santa quest-rewards tutorial when the player selects a visitor whose unfinished quest
 * pays Xmas currencies. Init finds the SantaView and subscribes to selection, death and
 * type-change events. A matching selection records the visitor and asks Logic to start needed
 * sequences, which makes IsNeeded true. Start queues three steps: point at the visitor's quest
 * reward, move the camera to Santa, then wait for a tap on Santa's icon.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Santa;
using GalraLio.MyGym.Modules.Xmas.Tree;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using static UnityEngine.Object;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class TutorSequenceXmasQuestRewards : TutorSequenceBase
    {
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public XMasTutorialSharedState XMasTutorialSharedState { get; set; }
        [Inject] public TreeHandlerProvider TreeHandlerProvider { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }

        /// <summary>
        /// This event and santaClicked are raised by the camera callback and the Santa click
        /// handler to end the steps that wait on them.
        /// </summary>
        private readonly UnityEvent cameraMovementComplete = new UnityEvent();
        private readonly UnityEvent santaClicked = new UnityEvent();

        private Button overheadUIButton;
        private SantaView santaView;
        /// <summary>
        /// The visitor whose selection triggered the tutorial; null when no visitor is tracked.
        /// </summary>
        private PersonVisitor visitorWithReward;

        public override string ID { get { return "TutorSequenceXmasQuestRewards_2018"; } }

        /// <summary>
        /// True only while a selected visitor with Xmas quest rewards is tracked;
        /// OnSetSelectionEvent starts the needed sequences once a matching visitor is selected.
        /// </summary>
        public override bool IsNeeded
        {
            get { return visitorWithReward != null && IsVisitorWithXmasQuestRewards(visitorWithReward); }
        }

        public override bool NeedBlockGameSave { get { return true; } }

        public override bool NeedBlockHUD
        {
            get { return true;}
        }

        public override bool Init()
        {
            if (!base.Init())
                return false;

            santaView = FindObjectOfType<SantaView>();
            // Without a SantaView, Init fails and subscribes to nothing. OnDestroy repeats this
            // check, so it unsubscribes only what Init subscribed.
            if (santaView != null)
            {
                Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
                Core.EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event += OnCharacterDeathEvent;
                Core.EventSystem.StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event +=
                    OnCharacterTypeChangedEvent;
                return true;
            }

            return false;
        }

        public override void OnDestroy()
        {
            if (santaView != null)
            {
                Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
                Core.EventSystem.StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= OnCharacterDeathEvent;
                Core.EventSystem.StaticEvent<CharacterTypeChangedEvent.Delegate, Person>.Event -=
                    OnCharacterTypeChangedEvent;
            }
        }

        public override void Start()
        {
            AddStep()
                .DebugName("Message 1")
                .ShowTutorialMessage(Loc.Get("SantaPopupEarnItems1"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowRect(() => Presenter.gui.hud.personPanel.visitor.transform as RectTransform, true)
                .ShowOverheadArrowAt(() => Presenter.gui.hud.personPanel.visitor.questRewardView.transform as RectTransform, Vector3.zero,
                    new Vector3(0, 0, 180));

            AddStep()
                .DebugName("Camera Movement")
                .ShowBlockRect(false)
                .MoveCamera(santaView.transform.position, true, result => cameraMovementComplete.Invoke())
                .Until(cameraMovementComplete)
                .DoAtFinish(() =>
                {
                    // Once the camera reaches Santa, the visitor is deselected and the Button on
                    // Santa's overhead icon is cached for the next step.
                    PersonManager.DeselectCharacterIfSelectedRequest(visitorWithReward.id);
                    overheadUIButton = santaView.iconHolder.icon.gameObject.GetComponent<Button>();
                });

            AddStep()
                .DebugName("Message 2")
                .ShowTutorialMessage(Loc.Get("SantaPopupEarnItems2"), false, XMasTutorialSharedState.SantaTutorialMessagePortrait)
                .ShowOverheadArrowAt(() => santaView.iconHolder.icon.worldPositionProvider, new Vector3(0, -10), new Vector3(0, 0, 180))
                .ShowRect(() => overheadUIButton.transform as RectTransform, false)
                .Do(() =>
                {
                    // Runtime listeners on Santa's button are replaced so that a click only
                    // advances the tutorial; OnClickSantaIcon then calls santaView.OnTap itself.
                    overheadUIButton.onClick.RemoveAllListeners();
                    overheadUIButton.onClick.AddListener(OnClickSantaIcon);
                })
                .Until(santaClicked);
            base.Start();
        }

        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            // Selections are ignored while the tutorial runs. Only objects whose exact type is
            // PersonVisitor count; subclasses do not.
            if (!IsRunning && person.GetType() == typeof(PersonVisitor))
            {
                var visitor = person as PersonVisitor;

                // Deselecting any visitor clears the tracked one, even if it is a different
                // visitor. Selecting a visitor without Xmas rewards keeps the previous record.
                if (visitor != null && selected)
                {
                    if (IsVisitorWithXmasQuestRewards(visitor))
                    {
                        visitorWithReward = visitor;
                        Logic.StartNeededSequences();
                    }
                }
                else
                {
                    visitorWithReward = null;
                }
            }
        }

        private void OnCharacterDeathEvent(int personId)
        {
            // Before the tutorial runs, a dead tracked visitor is simply forgotten. During a run
            // the current step is advanced with RunNextStep(true), so the tutorial does not wait
            // on a visitor that is gone.
            if (visitorWithReward != null && visitorWithReward.id == personId)
            {
                if (!IsRunning)
                {
                    visitorWithReward = null;
                    return;
                }

                RunNextStep(true);
            }
        }

        private void OnCharacterTypeChangedEvent(Person person)
        {
            // Handled the same way as a death when the tracked person becomes something other than
            // a PersonVisitor.
            if (visitorWithReward != null && visitorWithReward.id == person.id && !(person is PersonVisitor))
            {
                if (!IsRunning)
                {
                    visitorWithReward = null;
                    return;
                }

                RunNextStep(true);
            }
        }

        /// <summary>
        /// True when the visitor's quest is not yet completed and at least one currency reward is
        /// Xmas18Candies, Xmas18Snowflakes or Xmas18Toys. For example, a quest paying coins plus
        /// Xmas18Toys counts, but the same quest once completed does not.
        /// </summary>
        private bool IsVisitorWithXmasQuestRewards(PersonVisitor visitor)
        {
            var visitorQuest = visitor.visitorQuest;
            if (visitorQuest != null && !visitorQuest.Completed)
            {
                if (visitorQuest.Reward.RewardItems.OfType<CurrencyQuestRewardItem>()
                    .Any(ri => ri.BaseReward.Type == CurrencyType.Xmas18Candies ||
                               ri.BaseReward.Type == CurrencyType.Xmas18Snowflakes ||
                               ri.BaseReward.Type == CurrencyType.Xmas18Toys))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnClickSantaIcon()
        {
            // The step is finished first, then the listener is removed and the field cleared;
            // Santa's own tap runs through a zero-delay DelayedInvoke rather than inline.
            santaClicked.Invoke();
            overheadUIButton.onClick.RemoveListener(OnClickSantaIcon);
            overheadUIButton = null;

            Coroutiner.DelayedInvoke(() => santaView.OnTap(), 0);
        }
    }
}
