/*
 * Presents one trainer row: write-only properties forward texts, slider values, sprites, button
 * callbacks and visibility flags to named elements of the attached generic view. Awake finds or
 * creates four client slots and wires the info button, which reports the row's index through
 * actionShowInfo. The mode decides which of the hire, info and locked panels is shown and which
 * holder a portrait goes into, so mode must be set before portrait for the portrait to appear.
 */
using System;
using UnityEngine;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Trainers
{
    [RequireComponent(typeof(UIGenericView))]
    public class TrainersViewItem : UIBaseViewListItem
    {
        /// <summary>
        /// Called with this item's list index when the info button is clicked; nothing happens
        /// while it is null.
        /// </summary>
        public Action<int> actionShowInfo;

        /// <summary>
        /// Filled in Awake with one TrainerClientInfoView per client slot; CreateClientSlots writes
        /// exactly indexes 0 to 3.
        /// </summary>
        [HideInInspector]
        public TrainerClientInfoView[] clients = new TrainerClientInfoView[4];

        protected CharacterPortrait portraitObject;
        private Transform portraitInfo;
        private Transform portraitHire;
        /// <summary>
        /// Parent for the next portrait, chosen by SetViewMode: portraitHire in Hire mode,
        /// portraitInfo in Info mode, and null in Locked mode or before any mode is set.
        /// </summary>
        private Transform portraitHolder = null;
        public GameObject clientSlotPrefab;

        #region New Methods

        public Action actionHire
        {
            set { genericView.SetButtonCallback("btnHire", value); }
        }

        public Action actionAssign {
            set { genericView.SetButtonCallback ("btnAssign", value); }
        }

        public Action actionLevelUp {
            set { genericView.SetButtonCallback ("btnLvlUp", value); }
        }

        public bool canAssign {
            set {
                genericView.SetActive ("btnAssign", value);
            }
        }

        public bool levelUpOn {
            set {
                genericView.SetActive ("btnLvlUp", value);
            }
        }

        public bool isFull {
            set {
                genericView.SetActive ("btnFull", value);
            }
        }

        public ViewMode mode
        {
            set { SetViewMode(value); }
        }

        public string nameOfPerson {
            set {
                genericView.SetText ("name", value);
            }
        }

        public string level {
            set {
                genericView.SetText ("level", value);
            }
        }

        public string expTxt {
            set {
                genericView.SetText("expTxt", value);
            }
        }        

        public float expProgress {
            set {
                genericView.SetSliderValue("expProgress", value);
            }
        }

        public int levelUnlock {
            set {
                genericView.SetText("levelUnlock", value.ToString());
            }
        }

        public Cost hirePrice {
            set {
                SetCost(value);
            }
        }

        /// <summary>
        /// The hire button, its price text and its currency icon appear and disappear together.
        /// </summary>
        public bool hireBtnOn {
            set {
                genericView.SetActive("btnHire", value);
                genericView.SetActive("hirePrice", value);
                genericView.SetActive("hirePriceIcon", value);
            }
        }

        public bool skillTooLow {
            set {
                genericView.SetActive("btnSkillTooLow", value);
            }
        }

        public CharacterPortrait portrait
        {
            set { SetPortrait(value); }
        }

        #endregion

        public enum ViewMode
        {
            Hire,
            Info,
            Locked
        };

        /// <summary>
        /// Slot creation runs here, so clients holds only nulls until this item has awakened.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            Transform clientsHolder = genericView.GetTransform("clientsHolder", false);
            portraitInfo = genericView.GetTransform("portraitInfo", false);
            portraitHire = genericView.GetTransform("portraitHire", false);
            CreateClientSlots(clientsHolder, clientSlotPrefab, genericView, clients);
            genericView.SetButtonCallback("btnInfo", OnInfoClick);
        }

        private void SetCost(Cost cost)
        {
            genericView.SetText("hirePrice", cost.value.ToString());
            genericView.SetSprite("hirePriceIcon", cost.GetSprite());
        }

        void OnInfoClick()
        {
            if (actionShowInfo != null)
                actionShowInfo(idx);
        }

        /// <summary>
        /// For each of the four slots, reuses a child already registered under the alias
        /// TrainerClientSlot_i. If none exists, it instantiates slotPrefab under clientsHolder and
        /// gives the new slot that name and alias so later lookups find it. clients must have room
        /// for at least four entries.
        /// </summary>
        public static void CreateClientSlots(Transform clientsHolder, GameObject slotPrefab, UIGenericView genericView, TrainerClientInfoView[] clients)
        {
            for (var i = 0; i < 4; ++i) {
                string alias = "TrainerClientSlot_" + i;
                var trainerClientSlot = genericView.GetGameObject(alias, true);
                if (trainerClientSlot == null) {
                    trainerClientSlot = UIBaseView.InstantiatePrefab (slotPrefab, clientsHolder, alias);
                    clients [i] = trainerClientSlot.GetComponent<TrainerClientInfoView> ();
                    clients [i].name = "TrainerClientSlot_" + i;
                    clients [i].genericView.alias = clients [i].name;
                } else {
                    clients[i] = trainerClientSlot.GetComponent<TrainerClientInfoView>();
                }
            }
        }

        private void SetViewMode(ViewMode viewMode)
        {
            genericView.SetActive("info", viewMode == ViewMode.Info);
            genericView.SetActive("hire", viewMode == ViewMode.Hire);
            genericView.SetActive("locked", viewMode == ViewMode.Locked);

            // Locked mode clears the holder, so later portrait assignments are ignored until Hire
            // or Info mode is set.
            if (viewMode == ViewMode.Hire)
                portraitHolder = portraitHire;
            else if(viewMode == ViewMode.Info)
                portraitHolder = portraitInfo;                
            else
                portraitHolder = null;
        }

        /// <summary>
        /// Does nothing without a holder and leaves any current portrait in place. Otherwise it
        /// hides the current portrait and shows the new one in the holder; passing null only hides
        /// the current one.
        /// </summary>
        private void SetPortrait(CharacterPortrait portrait)
        {
			if (portraitHolder != null)
			{
				if (portraitObject != null)
				{
					portraitObject.Hide();
					portraitObject = null;
				}

				if (portrait != null)
				{
					portrait.Show(portraitHolder);
					portraitObject = portrait;
				}
			}
        }
    }
}
