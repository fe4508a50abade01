/*
 * HUD panel for a selected gym visitor. It exposes its buttons and toggles by generic-view key,
 * holds three task icons and shows a quest reward view. Init subscribes to the presenter's
 * equipment selection and deselection events. On either event, the rewards are recomputed for the
 * selected character's visitor quest: they are estimated for the selected equipment when its actor
 * resolves, and the quest's base reward is used otherwise. OnDestroy removes those subscriptions.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Visitor Panel/Visitor Panel")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(UIGenericView))]
    public class HUDVisitorPanel : HUDCharacterPanelBase
    {
        public QuestRewardView questRewardView => genericView.GetComponent<QuestRewardView>("reward");
        public Action OnKickRequest
        {
            set { genericView.SetButtonCallback("btnKick", value); }
        }

        public Action OnClaimRequest
        {
            set { genericView.SetButtonCallback("btnClaim", value); }
        }

        /// <summary>
        /// The same action goes to all three trainer buttons, so whichever one is visible triggers
        /// it.
        /// </summary>
        public Action OnAssignTrainer
        {
            set
            {
                genericView.SetButtonCallback("btnAssignTrainer", value);
                genericView.SetButtonCallback("btnTrainerNotAvailable", value);
                genericView.SetButtonCallback("btnNotTrainerWithSkill", value);
            }
        }

        public bool btnKickOn
        {
            set { genericView.SetActive("btnKick", value); }
        }

        public bool btnClaimOn
        {
            set { genericView.SetActive("btnClaim", value); }
        }

        public bool btnAssignTrainerOn
        {
            set { genericView.SetActive("btnAssignTrainer", value); }
        }

        public bool workingWithTrainerOn
        {
            set { genericView.SetActive("workingWithTrainer", value); }
        }

        public bool btnTrainerNotAvailable
        {
            set { genericView.SetActive("btnTrainerNotAvailable", value); }
        }

        public bool btnNotTrainerWithSkill
        {
            set { genericView.SetActive("btnNotTrainerWithSkill", value); }
        }
        
        /// <summary>
        /// These colors are copied into each task icon once, in Awake, so changes made later do not
        /// reach the icons.
        /// </summary>
        public Color enabledColor;
        public Color emptyColor;
        /// <summary>
        /// Awake overwrites entries 0 to 2 with the components under the keys Task1 to Task3.
        /// </summary>
        public HUDVisitorPanelIcon[] tasks = new HUDVisitorPanelIcon[3];

        private BasePresenter parentFacade;

        public void SetQuestReward(QuestRewards value, bool shouldBecomeSprortsman)
        {
            questRewardView.SetRewards(value, shouldBecomeSprortsman);
        }

        /// <summary>
        /// The task icons and their colors are set before base.Awake runs.
        /// </summary>
        void Awake()
        {
            bgImage = GetComponent<UnityEngine.UI.Image>();

            tasks[0] = genericView.GetComponent<HUDVisitorPanelIcon>("Task1");
            tasks[1] = genericView.GetComponent<HUDVisitorPanelIcon>("Task2");
            tasks[2] = genericView.GetComponent<HUDVisitorPanelIcon>("Task3");

            foreach(var task in tasks)
            {
                task.enabledColor = enabledColor;
                task.emptyColor = emptyColor;
            }

            base.Awake();
        }

        /// <summary>
        /// Unsubscribes only when Init stored a presenter, then drops the reference.
        /// </summary>
        private void OnDestroy()
        {
            if (parentFacade != null)
            {
                parentFacade.equipmentInteractionProvider.onEquipmentSelected -= OnEquipmentSelected;
                parentFacade.equipmentInteractionProvider.onEquipmentDeselected -= OnEquipmentDeselected;
                parentFacade = null;
            }
        }

        /// <summary>
        /// With a null presenter no events are subscribed, and the trainer button visibility is
        /// still updated.
        /// </summary>
        public void Init(BasePresenter parentFacade)
        {
            if (parentFacade != null)
            {
                this.parentFacade = parentFacade;
                parentFacade.equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
                parentFacade.equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
            }
            // The assign-trainer button is hidden while Logic.DebugHacks.disableTrainers is set.
            btnAssignTrainerOn = !Logic.DebugHacks.disableTrainers;
        }

        /// <summary>
        /// The arguments are not used: the character and the equipment are read again from the
        /// providers. Nothing happens when no character is selected or the character has no visitor
        /// quest.
        /// </summary>
        private void OnEquipmentSelected(int id, Data.Estate.Info.IEquipmentInfo equipmentInfo)
        {
            if (parentFacade.characterInteractionProvider.selectedCharacterId == PersonData.InvalidId)
                return;

            var quest = parentFacade.questsInteractionProvider.GetVisitorQuest(parentFacade.characterInteractionProvider.selectedCharacterId);
            if (quest == null)
                return;

            UpdateQuestRewards(quest);
        }

        /// <summary>
        /// Does the same work as OnEquipmentSelected, so the reward view falls back to the base
        /// reward once the selection is cleared.
        /// </summary>
        private void OnEquipmentDeselected(int id)
        {
            if (parentFacade.characterInteractionProvider.selectedCharacterId == PersonData.InvalidId)
                return;

            var quest = parentFacade.questsInteractionProvider.GetVisitorQuest(parentFacade.characterInteractionProvider.selectedCharacterId);
            if (quest == null)
                return;

            UpdateQuestRewards(quest);
        }

        /// <summary>
        /// Example: if an equipment id is selected but GetEquipmentActor returns null,
        /// equipmentInfo stays null and the quest's base Reward is shown. The estimate is used only
        /// when an actor with equipment info is found.
        /// </summary>
        private void UpdateQuestRewards(Logic.Quests.Visitor.VisitorQuestLogic visitorQuest)
        {
            Data.Estate.Info.IEquipmentInfo equipmentInfo = null;

            if (parentFacade.equipmentInteractionProvider.selectedEquipmentId != Data.Estate.EquipmentData.InvalidId)
            {
                var actor = parentFacade.equipmentInteractionProvider.GetEquipmentActor(parentFacade.equipmentInteractionProvider.selectedEquipmentId);
                if (actor != null)
                {
                    equipmentInfo = actor.equipmentInfo;
                }
            }

            questRewardView.SetRewards(equipmentInfo != null ? visitorQuest.CalculateEstimatedRewardsForEquipment(equipmentInfo) : visitorQuest.Reward, visitorQuest.ShouldBecomeSportsman);
        }
    }
}
