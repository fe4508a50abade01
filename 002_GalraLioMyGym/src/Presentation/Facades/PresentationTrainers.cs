/*
 * Connects trainer logic to the UI: it fills the trainers list window and the HUD trainer panel,
 * and drives overhead icons for level-up, XP and refused states. Awake wires the view callback,
 * window-close handling, level-up and state events, and the rename signal. Start builds one hidden
 * portrait per trainer slot, then subscribes to selection events; OnDestroy removes every
 * subscription. UpdateTrainersView rebuilds each slot from logic.Trainers, and slots past the
 * hired trainers become hire placeholders. Clicking a refused trainer's icon runs
 * TryResolveRefusedState, which focuses matching equipment or offers to buy a fitting estate type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.Trainers;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class PresentationTrainers : BasePresenter<PresentationTrainers, LogicTrainers>
    {
        /// <summary>
        /// List window taken from the GUI in Awake; its show callback is UpdateTrainersView.
        /// </summary>
        private TrainersView view;

        /// <summary>
        /// Id of the trainer last shown in the HUD panel. It is used to fetch that trainer's
        /// portrait again when a non-trainer is selected while the panel is active.
        /// </summary>
        private int lastTrainerId;

        /// <summary>
        /// One portrait per trainer slot, indexed by slot. They are built hidden in Start and
        /// handed to list items by UpdateTrainersView.
        /// </summary>
        private CharacterPortrait[] portraits;

        /// <summary>
        /// Prefab for the overhead icon whose click calls the trainer's LevelUp.
        /// </summary>
        [SerializeField]
        protected SingleActionIcon characterOverheadTrainerLevelUpPrefab;

        /// <summary>
        /// Prefab for the overhead XP icon; SetOverheadUIXP looks for a TrainerParticlesXP
        /// component on it to play.
        /// </summary>
        [SerializeField]
        protected SingleActionIcon characterOverheadTrainerXPPrefab;

        /// <summary>
        /// Prefab for the clickable icon shown when a trainer enters the Refused state.
        /// </summary>
        [SerializeField]
        protected SingleActionIcon characterOverheadIconPrefab;

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public IModalDialog ModalDialog { get; set; }

        [Inject]
        public ILogicPersonManager LogicPersonManager { get; set; }

        [Inject]
        public TrainerChangedNameSignal TrainerChangedNameSignal { private get; set; }

        /// <summary>
        /// Every subscription made here is removed again in OnDestroy.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            view = gui.trainers;
            view.OnUpdateContentOnShow_Callback = UpdateTrainersView;
            gui.windows.OnWindowCloseEvent += OnWindowClose;
            Core.EventSystem.StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>.Event += CharacterLevelUpEvent;
            Core.EventSystem.StaticEvent<Logic.Persons.Events.CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event += OnCharacterStateChangedEvent;
            TrainerChangedNameSignal.AddListener(OnNameChanged);
        }

        /// <summary>
        /// Also removes the selection handler, which is added in Start rather than Awake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event -= OnSetSelectionEvent;
            Core.EventSystem.StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>.Event -= CharacterLevelUpEvent;
            Core.EventSystem.StaticEvent<Logic.Persons.Events.CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>.Event -= OnCharacterStateChangedEvent;
            gui.windows.OnWindowCloseEvent -= OnWindowClose;
            TrainerChangedNameSignal.RemoveListener(OnNameChanged);
        }

        protected override void Start()
        {
            base.Start();
            // RememberSelectedVisitor runs before Show, so the visitor is stored in logic before
            // the list is built with its assign buttons.
            gui.hud.personPanel.visitor.OnAssignTrainer = delegate
            {
                logic.RememberSelectedVisitor();
                view.Show();
            };
            // The trainer panel's button opens the same list directly, without calling
            // RememberSelectedVisitor.
            gui.hud.personPanel.trainer.OnOpenTrainersView = view.Show;
            int maxTrainersCount = logic.MaxTrainersCount;
            // Portraits are sized to MaxTrainersCount, so every list slot has one, hired or not;
            // each stays hidden until a list item displays it.
            portraits = new CharacterPortrait[maxTrainersCount];
            for (int i = 0; i < maxTrainersCount; i++)
            {
                PersonAppearance personAppearance = logic.GetTrainerAppearance(i);
                portraits[i] = characterInteractionProvider.GetPortrait(personAppearance, nameof(IPersonTrainerInfo));
                portraits[i].Hide();
            }
            // Selection handling starts only after the portraits are built.
            Core.EventSystem.StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>.Event += OnSetSelectionEvent;
        }

        /// <summary>
        /// Rebuilds every list slot from logic.Trainers. Indices below the hired count show that
        /// trainer's level, XP, level-up, info, client and assign data; the remaining indices
        /// become hire placeholders.
        /// </summary>
        public void UpdateTrainersView()
        {
            int maxTrainersCount = logic.MaxTrainersCount;
            PersonTrainer[] array = logic.Trainers.ToArray();
            // The list is resized first, so items is expected to hold an entry for every index up
            // to MaxTrainersCount - 1 read below.
            view.list.UpdateItemsCount(maxTrainersCount);
            List<TrainersViewItem> items = view.list.items;
            for (int i = 0; i < maxTrainersCount; i++)
            {
                TrainersViewItem trainersViewItem = items[i];
                if (i < array.Length)
                {
                    PersonTrainer trainer = array[i];
                    trainersViewItem.idx = i;
                    trainersViewItem.mode = TrainersViewItem.ViewMode.Info;
                    trainersViewItem.level = Loc.Get("idLevel") + " " + trainer.level;
                    trainersViewItem.nameOfPerson = trainer.name;
                    trainersViewItem.expProgress = trainer.expProgress;
                    trainersViewItem.expTxt = trainer.expTxt;
                    trainersViewItem.levelUpOn = trainer.canLevelUp;
                    trainersViewItem.actionLevelUp = trainer.LevelUp;
                    trainersViewItem.isFull = !trainer.hasFreeSlot && !trainer.canLevelUp;
                    trainersViewItem.actionShowInfo = UpdateTrainerInfoView;
                    // Assign controls appear only while logic is going to assign a visitor, and
                    // only for a trainer with no pending level-up and a free slot.
                    // CanAssignVisitor then chooses between the assign action and the
                    // skill-too-low state.
                    if (logic.GoingToAssign && !trainer.canLevelUp && trainer.hasFreeSlot)
                    {
                        bool flag = trainer.CanAssignVisitor(logic.VisitorToAssign);
                        trainersViewItem.canAssign = flag;
                        trainersViewItem.skillTooLow = !flag;
                        if (flag)
                        {
                            // The closure reads trainersViewItem.idx when clicked, not the loop
                            // variable.
                            trainersViewItem.actionAssign = delegate
                            {
                                // A null result means no assignment was made, and the list stays
                                // open unchanged.
                                PersonTrainerClient personTrainerClient = logic.AssignVisitorToTrainer(trainersViewItem.idx);
                                if (personTrainerClient != null)
                                {
                                    characterInteractionProvider.SelectCharacter(personTrainerClient.id);
                                    // The refresh is scheduled through DelayedInvoke with zero
                                    // delay rather than run inline, and then the list is hidden.
                                    DelayedInvoke(UpdateTrainersView, 0f);
                                    view.Show(show: false);
                                }
                            };
                        }
                    }
                    else
                    {
                        trainersViewItem.canAssign = false;
                        trainersViewItem.skillTooLow = false;
                    }
                    // Copies each training slot into the matching client view. Iteration counts
                    // are written only for InProgress slots, so views in other states keep
                    // whatever counts they held before.
                    for (int j = 0; j < trainer.clients.Length; j++)
                    {
                        TrainerClientInfoView trainerClientInfoView = trainersViewItem.clients[j];
                        TrainingClientLogic trainingClientLogic = trainer.clients[j];
                        trainerClientInfoView.state = trainingClientLogic.state;
                        trainerClientInfoView.lvlUnlock = trainingClientLogic.lvlUnlock;
                        if (trainingClientLogic.state == TrainerClientType.InProgress)
                        {
                            trainerClientInfoView.iterationsDone = trainingClientLogic.iterationsDone;
                            trainerClientInfoView.iterationsGoal = trainingClientLogic.iterationsGoal;
                        }
                    }
                }
                else
                {
                    // Only the first empty slot, whose index equals the hired count, gets a hire
                    // button and price. Example: with 5 slots and 2 trainers, slots 0 and 1 show
                    // info, slot 2 shows the hire button, and slots 3 and 4 are bare hire
                    // placeholders.
                    bool hireBtnOn = i == array.Length;
                    trainersViewItem.hireBtnOn = hireBtnOn;
                    trainersViewItem.mode = TrainersViewItem.ViewMode.Hire;
                    if (hireBtnOn)
                    {
                        trainersViewItem.hirePrice = logic.HireCost;
                        trainersViewItem.actionHire = delegate
                        {
                            // HireTrainer gets two callbacks: the first hides the list, and the
                            // second does nothing.
                            logic.HireTrainer(delegate
                            {
                                view.Hide();
                            }, delegate
                            {
                            });
                        };
                    }
                }
                // Every slot, info or hire, gets the portrait built for its index in Start.
                trainersViewItem.portrait = portraits[i];
            }
        }

        /// <summary>
        /// A null trainer is logged and ignored; otherwise the info window is requested with this
        /// trainer in its options.
        /// </summary>
        private void UpdateTrainerInfoView(IPersonTrainerInfo trainer)
        {
            if (trainer == null)
            {
                GalraLio.Debug.LogError("UpdateTrainerInfoView trainer is NULL");
                return;
            }
            WindowWithOptionsRequest.Dispatch(new TrainerInfoWindowType(), new TrainerInfoWindowOptions(trainer));
        }

        /// <summary>
        /// Index overload: indices outside the current trainer array are ignored without a log.
        /// </summary>
        private void UpdateTrainerInfoView(int idx)
        {
            PersonTrainer[] array = logic.Trainers.ToArray();
            if (idx >= 0 && idx < array.Length)
            {
                UpdateTrainerInfoView(array[idx]);
            }
        }

        /// <summary>
        /// Only selections update the panel; deselection leaves it as it is.
        /// </summary>
        private void OnSetSelectionEvent(Person person, bool selected, bool focus)
        {
            if (selected)
            {
                UpdateTrainerPanelInfo(person);
            }
        }

        /// <summary>
        /// Fills the HUD trainer panel for a selected trainer. For any other person, it only
        /// fetches the portrait of the last shown trainer again.
        /// </summary>
        private void UpdateTrainerPanelInfo(Person person)
        {
            PersonTrainer personTrainer = person as PersonTrainer;
            HUDTrainerPanel trainer = gui.hud.personPanel.trainer;
            if (personTrainer == null)
            {
                // When a non-trainer is selected while the panel is active, the panel keeps the
                // last trainer but takes that trainer's portrait from its actor again.
                if (lastTrainerId != PersonData.InvalidId && trainer.isActiveAndEnabled)
                {
                    trainer.portrait = LogicPersonManager.GetPersonById(lastTrainerId).GetActor().GetPortrait();
                }
                return;
            }
            // Remembered so that later non-trainer selections can fetch this trainer's portrait
            // again.
            lastTrainerId = personTrainer.id;
            gui.hud.personPanel.ShowTrainer();
            trainer.personName = person.name;
            trainer.portrait = person.GetActor().GetPortrait();
            trainer.level = Loc.Get("idLevel") + " " + personTrainer.level;
            trainer.expProgress = personTrainer.expProgress;
            trainer.expTxt = personTrainer.expTxt;
            trainer.levelUpOn = personTrainer.canLevelUp;
            trainer.OnLevelUpClick = personTrainer.LevelUp;
            // The info button captures this trainer object, so it opens this trainer's window even
            // after the panel changes.
            trainer.OnInfoClick = delegate
            {
                UpdateTrainerInfoView(personTrainer);
            };
            // Expects the panel to have a client view for every training slot of the trainer;
            // iteration counts are copied only for InProgress slots.
            for (int i = 0; i < personTrainer.clients.Length; i++)
            {
                TrainerClientInfoView trainerClientInfoView = trainer.clients[i];
                TrainingClientLogic trainingClientLogic = personTrainer.clients[i];
                trainerClientInfoView.state = trainingClientLogic.state;
                trainerClientInfoView.lvlUnlock = trainingClientLogic.lvlUnlock;
                if (trainingClientLogic.state == TrainerClientType.InProgress)
                {
                    trainerClientInfoView.iterationsDone = trainingClientLogic.iterationsDone;
                    trainerClientInfoView.iterationsGoal = trainingClientLogic.iterationsGoal;
                }
            }
        }

        /// <summary>
        /// Only a trainer that is also a Person is renamed; the new name is then copied into the
        /// HUD trainer panel.
        /// </summary>
        private void OnNameChanged(IPersonTrainerInfo person, string newName)
        {
            if (person is Person person2)
            {
                person2.name = newName;
                gui.hud.personPanel.trainer.personName = person.name;
            }
        }

        /// <summary>
        /// Handles a trainer's level-up by returning windows to their default state and selecting
        /// the trainer. It centers the camera on the actor when one exists, refreshes the panel and
        /// plays its level-up animation. Other persons are ignored.
        /// </summary>
        private void CharacterLevelUpEvent(Person person, int newLevel)
        {
            if (person is PersonTrainer personTrainer)
            {
                gui.windows.OnShowDefault();
                characterInteractionProvider.SelectCharacter(person.id);
                ICharacterActor characterActorBy = characterInteractionProvider.GetCharacterActorBy(person.id);
                if (characterActorBy != null)
                {
                    CameraController.instance.CenterCameraOn(characterActorBy.gameObject.transform.position);
                }
                UpdateTrainerPanelInfo(personTrainer);
                gui.hud.personPanel.trainer.playLvlUpAnim();
            }
        }

        /// <summary>
        /// After the trainer info window closes, the portrait of logic's selected trainer is
        /// fetched again into the HUD panel. Other windows, or no selected trainer, change nothing.
        /// </summary>
        private void OnWindowClose(WindowType type)
        {
            if (!(type is TrainerInfoWindowType))
            {
                return;
            }
            PersonTrainer personTrainer = logic.SelectedTrainer();
            if (personTrainer != null)
            {
                gui.hud.personPanel.trainer.portrait = personTrainer.GetActor().GetPortrait();
            }
        }

        /// <summary>
        /// Reacts only to the step into Refused from another state, so a repeated Refused report
        /// does not rebuild the icon.
        /// </summary>
        private void OnCharacterStateChangedEvent(Person person, PersonState oldState, PersonState newState)
        {
            PersonTrainer personTrainer = person as PersonTrainer;
            if (personTrainer != null && oldState != PersonState.Refused && newState == PersonState.Refused)
            {
                SetOverheadUIRefused(personTrainer);
            }
        }

        /// <summary>
        /// Replaces the trainer's overhead icon with a Bored-state icon, with FrontIcon off, whose
        /// click runs TryResolveRefusedState. A trainer without an actor is left alone.
        /// </summary>
        private void SetOverheadUIRefused(PersonTrainer trainer)
        {
            ICharacterActor characterActorBy = characterInteractionProvider.GetCharacterActorBy(trainer.id);
            if (characterActorBy != null)
            {
                characterActorBy.RemoveOverheadUIIcon();
                OverheadUIDataCharacter overheadUIDataCharacter = new OverheadUIDataCharacter
                {
                    state = OverheadUIDataCharacter.State.Bored
                };
                OverheadIconInstanceHolder<SingleActionIcon> overheadIconInstanceHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadIconPrefab);
                overheadUIDataCharacter.ApplyData(overheadIconInstanceHolder.instance);
                overheadIconInstanceHolder.icon.FrontIcon = false;
                overheadIconInstanceHolder.instance.onClick.AddListener(delegate
                {
                    TryResolveRefusedState(trainer);
                });
                characterActorBy.SetOverheadUIIcon(overheadIconInstanceHolder);
            }
        }

        /// <summary>
        /// Lets the client choose among the given equipment, restricted by the predicate to items
        /// in the requested state; callers treat a null result as no match.
        /// </summary>
        private Equipment EquipForTrainerByState(IEnumerable<Equipment> equipments, PersonTrainerClient client, EquipmentState state)
        {
            Func<Equipment, bool> fitForState = (Equipment equip) => equip.state == state;
            return client.SelectSuitableEquipment(equipments, fitForState);
        }

        /// <summary>
        /// Centers the camera on the equipment's actor and requests its selection.
        /// </summary>
        private void FocusAndSelect(Equipment equip)
        {
            IEquipmentActor equipmentActor = equipmentInteractionProvider.GetEquipmentActor(equip.id);
            CameraController.instance.CenterCameraOn(equipmentActor.gameObject.transform.position);
            equipmentInteractionProvider.SelectEquipmentRequest(equipmentActor.id);
        }

        /// <summary>
        /// Points the player at equipment the trainer's clients could use, or else offers to buy a
        /// suitable estate type. If nothing is found for any client, the click does nothing.
        /// </summary>
        private void TryResolveRefusedState(PersonTrainer trainer)
        {
            // Candidates are equipment in the trainer's room that is AssemblyComplete, Assembling,
            // Repairing or Broken, and whose type's trainer level requirement the trainer meets.
            Equipment[] array = (from e in logic.Equipments
                                 where e.roomName == trainer.roomType && (e.state == EquipmentState.AssemblyComplete || e.state == EquipmentState.Assembling || e.state == EquipmentState.Repairing || e.state == EquipmentState.Broken) && e.estateType.trainerLevelRequirement <= trainer.level
                                 select e).ToArray();
            // Estate types the player's current level already allows; these are the purchase
            // options.
            List<EstateType> list = DataTables.instance.estateTypes.Values.Where((EstateType e) => e.levelRequirement <= PlayerProfile.level).ToList();
            TrainingClientLogic[] clients = trainer.clients;
            // Clients are checked in slot order, and empty slots are skipped. For each client, the
            // states are tried as AssemblyComplete, Assembling, Repairing, then Broken; the first
            // hit is focused, and break ends the whole search.
            foreach (TrainingClientLogic trainingClientLogic in clients)
            {
                if (trainingClientLogic.client == null)
                {
                    continue;
                }
                Equipment equipment = EquipForTrainerByState(array, trainingClientLogic.client, EquipmentState.AssemblyComplete);
                if (equipment != null)
                {
                    FocusAndSelect(equipment);
                    break;
                }
                Equipment equipment2 = EquipForTrainerByState(array, trainingClientLogic.client, EquipmentState.Assembling);
                if (equipment2 != null)
                {
                    FocusAndSelect(equipment2);
                    break;
                }
                Equipment equipment3 = EquipForTrainerByState(array, trainingClientLogic.client, EquipmentState.Repairing);
                if (equipment3 != null)
                {
                    FocusAndSelect(equipment3);
                    break;
                }
                Equipment equipment4 = EquipForTrainerByState(array, trainingClientLogic.client, EquipmentState.Broken);
                if (equipment4 != null)
                {
                    FocusAndSelect(equipment4);
                    break;
                }
                // With no equipment to point at, the client's suitable estate types are tried. The
                // first one CanBuyEstateType accepts opens the purchase prompt and ends the
                // method.
                List<EstateType> list2 = trainingClientLogic.client.SelectSuitableEstateType(list);
                if (list2.Count <= 0)
                {
                    GalraLio.Debug.LogWarning("ACHTUNG: estateTypesNeeded.Count == 0");
                    continue;
                }
                foreach (EstateType st in list2)
                {
                    if (logic.CanBuyEstateType(st))
                    {
                        ConfirmBuyEquip(st);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the player to confirm. On yes, it opens the shop on the Equipment category showing
        /// this estate type; otherwise nothing happens.
        /// </summary>
        private async void ConfirmBuyEquip(EstateType estateType)
        {
            if (await ModalDialog.ProposeToBuyEquipForTrainer(estateType))
            {
                WindowWithOptionsRequest.Dispatch(new XShop(), new ShopWindowOptions
                {
                    Category = ShopItemType.Equipment,
                    ShowEstateType = estateType
                });
            }
        }

        /// <summary>
        /// Public entry for XP gains: a trainer that can level up gets the level-up icon; otherwise
        /// the XP particles play with the gained amount.
        /// </summary>
        public void OnXpUpdate(PersonTrainer trainer, int xp)
        {
            if (trainer.canLevelUp)
            {
                SetOverheadUILevelUp(trainer);
            }
            else
            {
                SetOverheadUIXP(trainer, xp);
            }
        }

        /// <summary>
        /// Builds a new level-up icon on each call, wires its click to LevelUp and replaces any
        /// existing icon. No actor means no change.
        /// </summary>
        private void SetOverheadUILevelUp(PersonTrainer trainer)
        {
            ICharacterActor characterActorBy = characterInteractionProvider.GetCharacterActorBy(trainer.id);
            if (characterActorBy != null)
            {
                OverheadIconInstanceHolder<SingleActionIcon> overheadIconInstanceHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerLevelUpPrefab);
                overheadIconInstanceHolder.instance.onClick.AddListener(trainer.LevelUp);
                characterActorBy.RemoveOverheadUIIcon();
                characterActorBy.SetOverheadUIIcon(overheadIconInstanceHolder);
            }
        }

        private void SetOverheadUIXP(PersonTrainer trainer, int xp)
        {
            ICharacterActor characterActorBy = characterInteractionProvider.GetCharacterActorBy(trainer.id);
            if (characterActorBy == null)
            {
                return;
            }
            // Reuses the XP particles on the current icon when present, so repeated gains do not
            // rebuild the icon.
            TrainerParticlesXP trainerParticlesXP = null;
            if (characterActorBy.overheadUIIcon != null)
            {
                trainerParticlesXP = characterActorBy.overheadUIIcon.GetComponent<TrainerParticlesXP>();
            }
            // Unity's bool conversion also treats a destroyed component as missing; in that case
            // the current icon is replaced by a fresh XP icon.
            if (!trainerParticlesXP)
            {
                OverheadIconInstanceHolder<SingleActionIcon> overheadIconInstanceHolder = new OverheadIconInstanceHolder<SingleActionIcon>(characterOverheadTrainerXPPrefab);
                characterActorBy.RemoveOverheadUIIcon();
                characterActorBy.SetOverheadUIIcon(overheadIconInstanceHolder);
                trainerParticlesXP = overheadIconInstanceHolder.icon.GetComponent<TrainerParticlesXP>();
            }
            // If the prefab lacks the component, nothing plays.
            if ((bool)trainerParticlesXP)
            {
                // Playback waits 0.5 seconds. The null check inside runs again at that point
                // because the icon can be removed during the delay.
                DelayedInvoke(delegate
                {
                    if (trainerParticlesXP != null)
                    {
                        trainerParticlesXP.Play(xp);
                    }
                }, 0.5f);
            }
        }
    }
}
