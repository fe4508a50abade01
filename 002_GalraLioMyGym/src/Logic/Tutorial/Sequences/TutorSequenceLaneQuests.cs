using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Tasks;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Estate.Events;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using strange.extensions.context.api;


namespace GalraLio.MyGym.Logic.Tutorial.Sequences
{
    public class TutorSequenceLaneQuests : TutorSequenceBase
    {
        private const int ResistantBikeEstateId = 185;

        readonly UnityEvent onBuyTarget = new Button.ButtonClickedEvent();
        readonly UnityEvent onTrainPressed = new Button.ButtonClickedEvent();
        readonly UnityEvent onTrainFinished = new Button.ButtonClickedEvent();
        readonly UnityEvent charEntered = new UnityEvent();
        readonly UnityEvent charSelectedEvent = new UnityEvent();
        readonly UnityEvent exerciseStarted = new UnityEvent();
        readonly UnityEvent equipmentSelected = new UnityEvent();

        private PersonSportsman simpleSportsman;
        private string sportClubRoomName;


        [Inject] public IRoomManager RoomManager { get; set; }
        [Inject] public IPersonManager PersonManager { get; set; }
        [Inject] public IEquipmentManager EquipmentManager { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public SportLaneQuestLogic SportLaneQuestLogic { get; set; }
        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }


        public override string ID
        {
            get { return "TutorSequenceLaneQuests"; }
        }
		
		public override bool IsNeeded
        {
            get { return RoomManager.Get<SportClubRoom>().ExpandLevel != 1; }
        }

        public override bool NeedBlockGameSave { get { return true; } }
        public override bool NeedBlockHUD { get { return true; } }

        PersonSportsman targetSportsman
        {
            get
            {
                return simpleSportsman ?? (simpleSportsman = LogicSportsmen.GetSportsman(SportsmanType.Sportsman_0, Data.Room.RoomType.SportClub));
            }
        }

        public override bool Init()
        {
            if (!base.Init())
                return false;

            if ((sportClubRoomName = RoomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub)) == null)
                return false;

            if (RoomManager.Get<SportClubRoom>().ExpandLevel > 1)
            {
                return false;
            }

            return true;
        }

        public override void Start()
        {
            GameObject laneQuestBoard = GameObject.Find("QuestBoard");

            Vector3 boardPos = laneQuestBoard.FindChild("Anchor").transform.position;
            Debug.Log(string.Format("lane quests pos: {0}", boardPos));

            const float moveBoardCameraTime = 0.8f;

            // open board
            AddStep().DebugName("Show board")
                .AnimateCamera(boardPos, 25f, moveBoardCameraTime)
                .LockCameraForStep()
                .ShowRect(() => { return laneQuestBoard.GetComponent<IWorldPositionProvider>(); }, new Vector2(325, 310), new Vector2(0, -180))
                .ShowTutorialMessage(Loc.Get("sportClubTutorialShowBoard"), false)
                .ShowOverheadArrowAt(() => { return laneQuestBoard.GetComponent<IWorldPositionProvider>(); }, new Vector3(-50, 50, 0), new Vector3(0, 0, -90))
                .Do(() =>
                {
                    SportLaneQuestLogic.StartTutorQuest();
                    Presenter.gameObject.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
                    PersonManager.SetCharactersSelectionMode(false);
                })
                .Until(Presenter.gui.sportLaneQuest.onOpen);

            
            // close board
            AddStep().DebugName("Wait for close")
                .ShowRect(() => { return Presenter.gui.sportLaneQuest.genericView.GetComponent<RectTransform>("btnClose"); }, false)
                .Do(() => { Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = false; })
                .ShowTutorialMessage(Loc.Get("sportClubTutorialWaitForClose"), true)
                .ShowOverheadArrowAt(() => { return Presenter.gui.sportLaneQuest.genericView.GetTransform("btnClose"); }, new Vector3(-100f, -35f, 0), new Vector3(0, 0, 90))
                .Until(Presenter.gui.sportLaneQuest.OnHideHandler)
                .DoAtFinish(() => { Presenter.gui.sportLaneQuest.genericView.GetComponent<Button>("claimButton").interactable = true; });


            // add bottle for quest
            AddStep().DebugName("Add bottle")
                .Do(() =>
                {
                    var bottleType = Storable.OfType<BottleOfWater>();
                    Storage.AddResource(bottleType, 1, true, new SpendingInfo("Tutorial", bottleType.Id));
                });

            // wait for selection (make free skip)
            AddStep().DebugName("Wait for char")
                .LockCameraForStep()
                .ShowOverheadArrowAt(() => { return Presenter.GetWorldPositionProvider(targetSportsman);}, new Vector3(), new Vector3())
                .ShowRect(() => { return Presenter.GetWorldPositionProvider(targetSportsman);}, new Vector2(0f, 0f), new Vector2(0f, 0f), false)
                .Do(() =>
                {
                    targetSportsman.SkipSettings = FreeSkipSettings.Instance;
                })
                .Until(charEntered)
                .BreakAtStartIf(() => { return targetSportsman.state == PersonState.Idle; },false) //исходим из того, что если этот сосунок стоит где-то без дела - нефиг его искать вообще
                .Subscribe(() =>
           {
               CharacterEnteredRoomEvent.Event += OnCharacterEnteredRoomEvent;
           }, () =>
           {
               CharacterEnteredRoomEvent.Event -= OnCharacterEnteredRoomEvent;
           });

            // select resistant bike
            AddStep().DebugName("Select equip")
                .ShowRect(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, new Vector2(100, 130), new Vector2(-50f, -40f), false)
                .ShowOverheadArrowAt(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, new Vector3(0, 10, 0f))
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSelectEquip"), true)
                .MoveCamera(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, true)
                .Subscribe(() =>
                {
                    EquipmentSelectionEvent.Event += EquipmentSelectTrigger;
                }, () =>
                {
                    EquipmentSelectionEvent.Event -= EquipmentSelectTrigger;
                }).Until(equipmentSelected);
           
            // selecting an exercise
            AddStep().DebugName("Open exercises view")
                .Do(Presenter.gui.sportsmanTrainingView.Show);
            
            AddStep().DebugName("Select exercise (start exercise)")
                .ShowRect(() => { return Presenter.gui.sportsmanTrainingView.exerciceViews[0].GetComponent<RectTransform>();}, true)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSelectExerciseOpenShop"), false)
                .ShowOverheadArrowAt(() => { return Presenter.gui.sportsmanTrainingView.exerciceViews[0].trainButton; }, new Vector3(0, 100, 0))
                .Subscribe(() =>
                {
                    Presenter.gui.sportsmanTrainingView.onExerciseSelected += OnExerciseSelected;
                }, () =>
                {
                    Presenter.gui.sportsmanTrainingView.onExerciseSelected -= OnExerciseSelected;
                })
                .Until(onTrainPressed);
            
            // train
            AddStep().DebugName("Select equip until exercise not started")
                .MoveCamera(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, true)
                .ShowRect(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, new Vector2(100, 130), new Vector2(0, -40f), false)
                .ShowTutorialMessage(Loc.Get("sportClubTutorialMarathonCyclerTraining"), true)
                .Subscribe(() =>
                {
                    EquipmentStartExerciseEvent.Event += EquipmentStartExerciseTrigger;
                }, () =>
                {
                    EquipmentStartExerciseEvent.Event -= EquipmentStartExerciseTrigger;
                })
                .Do(() => { PersonManager.SetCharactersSelectionMode(true); })
                .Until(exerciseStarted);

            AddStep().DebugName("Select training person")
                .MoveCamera(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, true)
                .ShowRect(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, new Vector2(100, 130), new Vector2(-50f, -40f), false)
                .ShowOverheadArrowAt(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); })
                .ShowTutorialMessage(Loc.Get("sportClubTutorialSkipMassage"), true)
                .Subscribe(() =>
                {
                    CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
                    EquipmentSelectionEvent.Event += EquipmentSelectTrigger;
                    
                }, () =>
                {
                    CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
                    EquipmentSelectionEvent.Event -= EquipmentSelectTrigger;
                })
                .Until(onTrainFinished)
                .Until(equipmentSelected);

            // skip
            AddStep().DebugName("Select skip")
                .BreakAtStartIf(() => { return targetSportsman.state != PersonState.Workout; }, false)
                .MoveCamera(() => { return Presenter.GetWorldPositionProvider(GetFreeEquipByEstateId(ResistantBikeEstateId)); }, true)
                .ShowRect(() => { return Presenter.gui.hud.skipPanel.GetComponent<RectTransform>();}, false)
#if UNITY_STORES_TEST || UNITY_EDITOR
                .ShowTutorialMessage(Loc.Get("sportClubTutorialBoostForFreeThrougStore"), true)
#else
                .ShowTutorialMessage(Loc.Get("sportClubTutorialBoostForFree"), true)
#endif
                .ShowOverheadArrowAt(() => { return Presenter.gui.hud.skipPanel.transform; }, new Vector3(110, 80, 0), new Vector3(0, 0, -90))
                .Subscribe(() =>
                {
                    CharacterEndedExerciseEvent.Event += OnCharacterEndedExerciseEvent;
                }, () =>
                {
                    CharacterEndedExerciseEvent.Event -= OnCharacterEndedExerciseEvent;
                })
                .Until(onTrainFinished);
            
            // reward
            AddStep().DebugName("Show board")
                .ShowTutorialMessage(Loc.Get("sportClubTutorialEarnReward"), false)
                .ShowRect(() => { return laneQuestBoard.GetComponent<IWorldPositionProvider>(); }, new Vector2(325, 350), new Vector2(0, -180))
                .MoveCamera(() => { return laneQuestBoard.GetComponent<IWorldPositionProvider>(); })
                .ShowOverheadArrowAt(() => { return laneQuestBoard.GetComponent<IWorldPositionProvider>(); }, new Vector3(-50, 50, 0), new Vector3(0, 0, -90))
                .Do(() =>
                {
                    PersonManager.SetCharactersSelectionMode(false);
                    Presenter.gameObject.GetComponent<SportLaneQuestPresenter>().UpdateBoardPlanks();
                })
                .Until(Presenter.gui.sportLaneQuest.onOpen);

            // wait for windows will be closed
            AddStep().DebugName("Wait for windows will be closed").Until(Presenter.gui.sportLaneQuest.OnHideHandler);
            

            
            // finish
            AddStep().DebugName("Some cookies on finish (+4 sportsman)")
                .Do(() =>
                {
                    for (int i = 0; i < 4; i++)
                    {
                        LogicSportsmen.CreateSportsman(SportsmanType.Sportsman_0, UnityEngine.Random.value < 0.5f ? PersonAppearance.Gender.Male : PersonAppearance.Gender.Female, new SpendingInfo("", ""), null);
                    }
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    Presenter.SetHudState(true);
                    PersonManager.SetCharactersSelectionMode(true);
                });


            base.Start();
        }

        #region events

        private void EquipmentSelectTrigger(Equipment equipment, bool selected)
        {
            if (equipment.estateType.id == ResistantBikeEstateId && selected)
                equipmentSelected.Invoke();
        }

        private void OnCharacterEnteredRoomEvent(Person person)
        {
            if(targetSportsman != null && person.id == targetSportsman.id)
                charEntered.Invoke();
        }

        private void EquipmentStartExerciseTrigger(Equipment equipment, int exerciseAnimation, float speed)
        {
            if (equipment.estateType.id == ResistantBikeEstateId)
            {
                exerciseStarted.Invoke();

                var taskFitForPerson = targetSportsman.FindTask<TaskExercise>(true);
                if (taskFitForPerson != null)
                {
                    taskFitForPerson.UpdateDuration(new TimeSpan(0, 0, 30)); //задаём минимальное время тренировки в секундах, ибо ноль - нехорошо
                }
                else
                {
                    Debug.LogError("Очень грустно....");
                }
            }
        
        }

        #endregion

        Equipment GetFreeEquipByEstateId(int estateId)
        {
            return EquipmentManager.Equipments
                .Where(equip => equip.Value.estateType.id == estateId)
                .Select(equip => equip.Value).FirstOrDefault();
        }

        private void CharacterSelectTrigger(Person person, bool selected)
        {
            if (person == targetSportsman)
            {
                charSelectedEvent.Invoke();
            }
        }
        
        private void OnCharacterEndedExerciseEvent(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            if(person is PersonSportsman)
                onTrainFinished.Invoke();
        }

        private void OnExerciseSelected(int exerciseIndex)
        {
            if(exerciseIndex == 0)
                onTrainPressed.Invoke();
        }

        private void OnShopItemBuy(UIBaseViewListItem item)
        {
            if (item.idx == 0)
                onBuyTarget.Invoke();
        }
    }
}
