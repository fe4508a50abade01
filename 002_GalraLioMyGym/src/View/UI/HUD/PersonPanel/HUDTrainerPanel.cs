using System;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Trainers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.PersonPanel
{
    /// <summary>
    /// The person panel's page for a selected trainer: level and experience, the level-up, info
    /// and all-trainers buttons, and four client slots (made from clientSlotPrefab where the
    /// prefab has none).
    /// </summary>
    public class HUDTrainerPanel : HUDCharacterPanelBase
    {
        public GameObject clientSlotPrefab;

        public TrainerClientInfoView[] clients { get; } = new TrainerClientInfoView[4];

        public string level
        {
            set { genericView.SetText("level", value); }
        }

        public string expTxt
        {
            set { genericView.SetText("expTxt", value); }
        }

        public float expProgress
        {
            set { genericView.SetSliderValue("expProgress", value); }
        }

        public bool levelUpOn
        {
            set { genericView.SetActive("btnLvlUp", value); }
        }

        public Action OnLevelUpClick
        {
            set { genericView.SetButtonCallback("btnLvlUp", value); }
        }

        public Action OnInfoClick
        {
            set { genericView.SetButtonCallback("btnInfo", value); }
        }

        public Action OnOpenTrainersView
        {
            set { genericView.SetButtonCallback("btnTrainers", value); }
        }

        protected override void Awake()
        {
            base.Awake();
            TrainersViewItem.CreateClientSlots(genericView.GetTransform("clientsHolder"), clientSlotPrefab, genericView, clients);
        }

        /// <summary>Plays the level-up animation of the level badge, when it has one.</summary>
        public void playLvlUpAnim()
        {
            var badge = genericView.GetComponent<LeanTweenTransform>("level");
            if (badge == null)
                return;
            badge.transform.localScale = Vector3.zero;
            badge.RunTween();
        }
    }
}
