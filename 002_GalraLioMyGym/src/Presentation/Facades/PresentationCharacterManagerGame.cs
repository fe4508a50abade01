/*
 * Connects the game's character logic to the characters' on-screen actors, overhead icons, HUD
 * panels and click cursors in the gym scene. Logic events (the internal On...Event methods) change
 * actor selection and icons. Clicks on characters, the floor and icons go back to logic as select,
 * move and claim requests, and the selection and exercise callbacks registered in Awake keep the
 * exercise selector and skip panels in step. The readyToSkipActors list is shared state:
 * ready-to-skip events fill it, speed-up, exercise end and destroy remove from it, and a coroutine
 * started in Awake polls it to place a timer icon. Awake creates the cursors and subscribes, Start
 * wires the HUD panels and windows, and OnDestroy unsubscribes.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.HUD.PersonPanel;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.WindowTypes;

using UnityEngine;
using UnityEngine.EventSystems;

using Object = UnityEngine.Object;
using GalraLio.MyGym.Logic.Common;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.OverheadUI.Components.Juice;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Facade;

#endregion

namespace GalraLio.MyGym.Presentation.Facades
{
	/// <summary>
	/// Game-mode presentation manager for characters; at most one per GameObject.
	/// </summary>
	[AddComponentMenu("Kingdom/Presentation/Facades/Presentation Character Manager Game")]
	[DisallowMultipleComponent]
	public class PresentationCharacterManagerGame : PresentationCharacterManagerBase
	{
		#region Data members

		[Header("Characters setup settings")]
		[Tooltip("Time (in seconds) after which to hide 'Angry' Overhead UI icons after refusing exercise.")]
		[SerializeField] protected float exerciseRefusedAngryIconDisplayTime = 2.0f;
		/// <summary>
		/// Seconds the Happy fading icon stays after a pending exercise is scheduled; the same
		/// delay is used before the overhead icon is rebuilt from the character's state.
		/// </summary>
		[SerializeField] protected float exerciseStartHappyIconDisplayTime = 2.0f;
		/// <summary>
		/// Seconds between passes of ReadyToSkipProcessingJob; zero or less makes it check every
		/// frame.
		/// </summary>
		[SerializeField] protected float readyToSkipSwitchingLagTime = 4.0f;

		/// <summary>
		/// Indexed by CharacterCursorType cast to int; Awake creates one instance per non-null
		/// entry at the same index.
		/// </summary>
		[Header("Selection cursor settings")]
		[ReorderableList(LabelsEnumType = typeof(CharacterCursorType))]
		[SerializeField] protected GameObject[] cursorPrefabs;
		/// <summary>
		/// One shared instance that is re-parented and moved on every floor click, not one per
		/// click.
		/// </summary>
		[SerializeField] protected GameObject moveDestinationCursorPrefab;

		/// <summary>
		/// Order icon shown over the selected juicer while its juice quest is not completed.
		/// </summary>
		[Header("Overhead UI")]
		[SerializeField] protected JuicerOrderIcon.Holder juicerOrderIcon = new JuicerOrderIcon.Holder();

		/// <summary>
		/// Spawned half a unit above a character whose exercise is sped up.
		/// </summary>
		[Header("FX")]
		[JetBrains.Annotations.EditorAssigned][SerializeField] private ParticleSystem sweatFx;

		/// <summary>
		/// Actors in the Gym1 room that reported they can skip; only the first one is given a timer
		/// icon at a time.
		/// </summary>
		private readonly List<ICharacterActor> readyToSkipActors = new List<ICharacterActor>(32);

		/// <summary>
		/// Same length and order as cursorPrefabs; slots whose prefab is null stay null.
		/// </summary>
		private GameObject[] instancedCursors;
		private GameObject moveDestinationCursorInstance;

		#endregion

		[Inject] public LogicTutorial LogicTutorial { get; set; }

		[Inject] public LogicSportsmen LogicSportsmen { get; set; }

        [Inject] public LogicQuests LogicQuests { get; set; }

        [Inject] public ExerciseSpeededUp ExerciseSpeededUp { get; set; }

        /// <summary>
        /// Used to clear every other selection before a character is marked selected.
        /// </summary>
        [Inject] public ISelector Selector { get; set; }

		#region Unity methods

		protected override void Awake()
		{
			base.Awake();

			// Cursors are parented without keeping world position (false) and start inactive until
			// a caller enables them.
			if (cursorPrefabs != null)
			{
				instancedCursors = new GameObject[cursorPrefabs.Length];
				for (int i = 0; i < cursorPrefabs.Length; ++i)
				{
					if (cursorPrefabs[i] != null)
					{
						instancedCursors[i] = Object.Instantiate(cursorPrefabs[i]);
						instancedCursors[i].transform.SetParent(transform, false);
						instancedCursors[i].SetActive(false);
					}
				}
			}

			if (moveDestinationCursorPrefab != null)
			{
				moveDestinationCursorInstance = Object.Instantiate(moveDestinationCursorPrefab);
				moveDestinationCursorInstance.transform.SetParent(transform, false);
				moveDestinationCursorInstance.SetActive(false);
			}

			// Floor clicks turn into move requests for the selected character.
			if (clubInteractionProvider != null)
			{
				clubInteractionProvider.onFloorPointerClick += OnFloorPointerClick;
			}

			// Only four of these five callbacks are removed in OnDestroy.
			onCharacterSelected     += OnCharacterSelected_HUDUpdate;
			onCharacterDeselected   += OnCharacterDeselected_HUDUpdate;
			onStartExercise         += OnStartExercise_HUDUpdate;
			onSwitchExercise        += OnSwitchExercise_HUDUpdate;
			onEndExercise           += OnEndExercise_HUDUpdate;

			juicerOrderIcon.Instantiate(this, true);

		    // Runs for as long as this component is alive; the loop never ends by itself.
		    StartCoroutine(ReadyToSkipProcessingJob());
		}

		/// <summary>
		/// Panels are initialised here rather than in Awake, and the visitor panel's claim and kick
		/// buttons are routed to this class.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			var visitorPanel = gui.hud.personPanel.visitor;
			visitorPanel.Init(this);
			gui.hud.sportsmanPanel.Init(this);

			visitorPanel.OnClaimRequest = OnVisitorPanelClaimVisitorQuest;
			visitorPanel.OnKickRequest  = KickSelectedVisitor;

			gui.windows.OnWindowOpened_Callback += OnWindowOpened;

			ExerciseSpeededUp.AddListener(OnExerciseSpeededUp);
		}

		private void OnExerciseSpeededUp(IPersonInfo info, Equipment equipment)
		{
			// Fixed multiplier handed to both the character actor and the equipment actor.
			float speed = 5f;
			if (info != null)
			{
				if (Actors.TryGetValue(info.id, out var actor))
				{
					actor.SpeedUpExercise(speed);
					// Removed from the ready-to-skip list so no timer icon is offered for an
					// exercise that is already sped up.
					readyToSkipActors.Remove(actor);
					actor.RemoveOverheadUIIcon();
					Instantiate(sweatFx, actor.position + Vector3.up * 0.5f, Quaternion.identity);
				}
			}
			// The equipment actor is sped up even when info is null or the character actor is
			// unknown.
			equipmentInteractionProvider.GetEquipmentActor(equipment.id)?.ChangeExerciseSpeed(speed);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Listeners are removed before Hide is called on each panel, then the person panel is
			// told nothing is selected.
			gui.hud.skipPanel.onHide.RemoveAllListeners();
			gui.hud.skipPanel.Hide();

			gui.hud.exerciseSelectorPanel.onHide.RemoveAllListeners();
			gui.hud.exerciseSelectorPanel.Hide();

			gui.hud.personPanel.OnCharacterDeselected();

			onCharacterSelected     -= OnCharacterSelected_HUDUpdate;
			onCharacterDeselected   -= OnCharacterDeselected_HUDUpdate;
			onStartExercise         -= OnStartExercise_HUDUpdate;
			onSwitchExercise        -= OnSwitchExercise_HUDUpdate;
			
			ExerciseSpeededUp.RemoveListener(OnExerciseSpeededUp);

			if (clubInteractionProvider != null)
			{
				clubInteractionProvider.onFloorPointerClick -= OnFloorPointerClick;
			}
		}

		#endregion

		#region Interaction methods

		/// <summary>
		/// Returns the pre-instantiated cursor for the type, or null if none exists at that index.
		/// </summary>
		public override GameObject GetCursorObject(CharacterCursorType type)
		{
			return GetCursorInstance(type);
		}

		/// <summary>
		/// These four forward to logic and do nothing when logic is null; SelectCharacter then
		/// returns false.
		/// </summary>
		public override void KickVisitor(int id)
		{
			logic?.KickRequest(id);
		}

		public override void ClaimQuest(int id)
		{
			logic?.ClaimQuestRequest(id);
		}

		public override bool SelectCharacter(int id)
		{
			return logic != null && logic.SelectCharacterRequest(id);
		}

		public override void DeselectCharacter(int id)
		{
			logic?.DeselectCharacterIfSelectedRequest(id);
		}

		#endregion

		#region Events

		/// <summary>
		/// Applies a selection change already decided by logic. On select, Selector.DeselectAll
		/// runs first so only this actor is marked, the selected event is raised, and the camera
		/// fits to the actor when focus is true.
		/// </summary>
		internal void OnCharacterSelectionEvent(int id, bool selected, bool focus)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				if (selected)
				{
					Selector.DeselectAll();

					actor.SetSelection(true);
					SendCharacterSelectedEvent(actor.personInfo, focus);

					if (focus)
					{
						CameraController.FitToViewport(actor.position);
					}
				}
				else
				{
					actor.SetSelection(false);
					SendCharacterDeselectedEvent(actor.personInfo);
				}

				// The icon is rebuilt because its FrontIcon flag depends on which character is
				// selected.
				UpdateOverheadUi(actor);
			}

			// The HUD update is requested even when the id has no actor.
			gui.hud.RequestUpdateHUD();
		}

		/// <summary>
		/// Shows an Angry fading icon, stops the character and queues a refuse emote. After
		/// exerciseRefusedAngryIconDisplayTime (2 s by default) the icon hides itself and the
		/// delayed job rebuilds the normal state icon.
		/// </summary>
		internal void OnCharacterRefusedExerciseEvent(int id, int equipmentId, int exerciseId)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				var icon = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);
				var uiData = new OverheadUIDataCharacter();

				icon.icon.autoHideDelay = exerciseRefusedAngryIconDisplayTime;
				uiData.state = OverheadUIDataCharacter.State.Angry;
				uiData.ApplyData(icon.instance);
				icon.instance.onClick.RemoveAllListeners();
				// Front placement only for the currently selected character.
				icon.icon.FrontIcon = (id == logic.selectedCharacterId);
				icon.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;
				actor.SetOverheadUIIcon(icon, true);

				actor.StopMovement();
				actor.QueuePlayEmoteAnimation(AnimationSocial.REFUSE, 1, true);

                StartCoroutine(UpdateOverheadUiAfterDelayJob(id, exerciseRefusedAngryIconDisplayTime));
			}
		}

		/// <summary>
		/// Queues the actor for the ready-to-skip timer icon, but only if its room name equals the
		/// setup name of the Gym1 room; actors in other rooms are ignored.
		/// </summary>
		internal void OnCharacterReadyToSkipExerciseEvent(int id, int equipmentId, int exerciseId)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				var am = clubInteractionProvider.GetRoomOfType(RoomType.Gym1);
				if (actor.personInfo.roomName == am.RoomConductor.RoomSetupDataInfo.name)
				{
					readyToSkipActors.Add(actor);
					Debug.LogFormat("Add actor {0} to ready to skip list", actor.personInfo.name);
				}
			}
		}

		/// <summary>
		/// Shows a Happy fading icon for exerciseStartHappyIconDisplayTime, then the delayed job
		/// restores the state-based icon.
		/// </summary>
		internal void OnCharacterSchedulePendingExerciseEvent(int id, int equipmentId, int exerciseId, ExerciseInitiator initiator, TimeSpan duration)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				var icon = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);
				var uiData = new OverheadUIDataCharacter();

				icon.icon.autoHideDelay = exerciseStartHappyIconDisplayTime;
				uiData.state = OverheadUIDataCharacter.State.Happy;
				uiData.ApplyData(icon.instance);
				icon.instance.animationType = AnimatedActionIcon.AnimationType.VerticalFading;
				icon.instance.onClick.RemoveAllListeners();
				icon.icon.FrontIcon = (id == logic.selectedCharacterId);
				actor.SetOverheadUIIcon(icon, true);

                StartCoroutine(UpdateOverheadUiAfterDelayJob(id, exerciseStartHappyIconDisplayTime));
			}
		}

		/// <summary>
		/// Switching and cancelling a pending exercise only need the icon rebuilt from current
		/// state.
		/// </summary>
		internal void OnCharacterSwitchPendingExerciseEvent(int id, int exerciseId, TimeSpan duration)
		{
			UpdateOverheadUi(id);
		}

		internal void OnCharacterCancelPendingExerciseEvent(int id, int equipmentId)
		{
			UpdateOverheadUi(id);
		}

		/// <summary>
		/// The icon is dropped at once and rebuilt through DelayedInvoke instead of inline.
		/// </summary>
		internal void OnCharacterLevelUpEvent(int id, int newLevel)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				actor.RemoveOverheadUIIcon();
				DelayedInvoke(delegate { UpdateOverheadUi(id); }, 0);
			}
		}

		#endregion

		#region UI handling

		/// <summary>
		/// Clicks are ignored while a PopUp window is current; otherwise logic decides whether to
		/// select, and its selection event drives the visuals.
		/// </summary>
		protected override void OnCharacterClick(int actorId, PointerEventData eventData)
		{
			if (gui.windows.GetCurrentType() is PopUp)
			{
				return;
			}

			if (logic != null)
			{
				logic.SelectCharacterRequest(actorId);
			}
		}

		/// <summary>
		/// Trainer clients get their own icon prefab; every other person type uses the generic one.
		/// </summary>
		private OverheadIconInstanceHolder<SingleActionIcon> OverheadIconHolderForPerson(IPersonInfo personInfo)
		{
			if (personInfo is IPersonTrainerClientInfo)
			{
				return new OverheadIconInstanceHolder<SingleActionIcon>(CharTrainClientOverheadIconPrefab);
			}

			return new OverheadIconInstanceHolder<SingleActionIcon>(CharacterOverheadIconPrefab);
		}

		/// <summary>
		/// Picks an overhead icon from the person's state and type. States not handled here leave
		/// the current icon untouched, and trainers in Idle keep theirs too.
		/// </summary>
		protected override void UpdateOverheadUi(ICharacterActor actor)
		{
			var personInfo  = actor.personInfo;
			var actorId         = actor.id;

			switch (personInfo.state)
			{
				// Juicers keep their icon while entering; everyone else has it removed.
				case PersonState.Entering:
                {
                    if (!(personInfo is IPersonJuicerInfo))
                    {
                        // Don't show overhead icons while entering (except Juicer)
                        actor.RemoveOverheadUIIcon();
                    }
                } break;

                case PersonState.Idle:
                {
						if (personInfo is IPersonVisitorInfo)
						{
							actor.RemoveOverheadUIIcon();

							// A visitor with no quest stage is left with no icon.
							var questStage = logic.GetQuestStage(actor.id);
							if (questStage == null)
							{
								break;
							}

							// Trainer client should show overhead icon only after trainer finished the exercise, ready to pass client to visitor again
							if (personInfo is IPersonTrainerClientInfo && questStage.Value == QuestStage.InProgress)
							{
								break;
							}

							// When the reward-multiplier icon is shown, it replaces the normal
							// Completed icon.
							if (SetRewardMultiplierOverhead(actor, personInfo as IPersonVisitorInfo, questStage))
                            {
                                break;
                            }

							var icon        = OverheadIconHolderForPerson(personInfo);
							var uiData      = new OverheadUIDataCharacter();

							// New shows Question; Completed shows BecameSportsmen or Gold;
							// InProgress shows the current objective.
							switch (questStage.Value)
							{
								case QuestStage.New:

									uiData.state = OverheadUIDataCharacter.State.Question;
									uiData.level = 0;

									break;

								case QuestStage.Completed:

                                    // With no quest found, Completed falls back to Gold.
                                    var quest = questsInteractionProvider.GetVisitorQuest(actorId);
                                    if (quest != null)
									{
										var reward = quest.Reward;
										if (quest.ShouldBecomeSportsman)
										{
											uiData.state = OverheadUIDataCharacter.State.BecameSportsmen;
										}
										else
										{
											uiData.state = OverheadUIDataCharacter.State.Gold;
										}
									}
									else
									{
										uiData.state = OverheadUIDataCharacter.State.Gold;
									}
									break;

								case QuestStage.InProgress:

									// With no quest or no current objective, Gold is shown at
									// level 0.
									var objectiveData = LogicQuests.visitorQuests.GetVisitorQuest(actor.id)?.CurrentObjective?.GetData();
									if (objectiveData == null)
									{
										uiData.state = OverheadUIDataCharacter.State.Gold;
										uiData.level = 0;
										break;
									}

									// Exercise objectives show the exercise's icon and tier; Stats
									// objectives show the body-part state; any other type shows
									// Angry.
									if (objectiveData.type == VisitorQuestType.Exercise)
									{
										uiData.state     = OverheadUIDataCharacter.State.Desire;
										uiData.actionIcon = objectiveData.exercise.icon;
										uiData.level     = objectiveData.exercise.tier;
									}
									else if (objectiveData.type == VisitorQuestType.Stats)
                                    {
										switch (objectiveData.exerciseType)
										{
											case ExerciseType.Arms:
												uiData.state = OverheadUIDataCharacter.State.Arms;
												break;
											case ExerciseType.Cardio:
												uiData.state = OverheadUIDataCharacter.State.Cardio;
												break;
											case ExerciseType.Legs:
												uiData.state = OverheadUIDataCharacter.State.Legs;
												break;
											case ExerciseType.Torso:
												uiData.state = OverheadUIDataCharacter.State.Torso;
												break;
										}

										// Remaining repetitions, e.g. goal 10 with 4 done shows 6.
										uiData.statRemaining = objectiveData.iterationsGoal - objectiveData.iterationsDone;
										uiData.level = 0;
									}
									else
									{
										uiData.state = OverheadUIDataCharacter.State.Angry;
									}

									break;
							}

							// Clicking the icon selects the character if needed and then claims
							// its quest.
							uiData.ApplyData(icon.instance);
							icon.instance.onClick.RemoveAllListeners();
							icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
							icon.icon.FrontIcon = (actorId == logic.selectedCharacterId);
							actor.SetOverheadUIIcon(icon, true);
						}
						else if (personInfo is IPersonTrainerInfo) { }
                        else
						{
							actor.RemoveOverheadUIIcon();
						}

				} break;

                // Visitors and trainer clients keep whatever icon they have while leaving.
                case PersonState.Leaving:
				{
					if (!(personInfo is IPersonVisitorInfo) && !(personInfo is IPersonTrainerClientInfo))
					{
						actor.RemoveOverheadUIIcon();
					}
				} break;

                // Any existing icon is removed first, so paths that break early leave the
                // character without one.
                case PersonState.ExerciseComplete:
				{
					actor.RemoveOverheadUIIcon();

					// Visitor path mirrors the Idle one, but a stage other than Completed shows
					// Complete instead of objective details.
					if (personInfo is IPersonVisitorInfo)
					{
						var questStage = logic.GetQuestStage(actor.id);
						if (questStage == null)
						{
							break;
						}

						// Trainer client should show overhead icon only after trainer finished the exercise, ready to pass client to visitor again
						if (personInfo is IPersonTrainerClientInfo && questStage.Value != QuestStage.Completed)
						{
							break;
						}

						if (SetRewardMultiplierOverhead(actor, personInfo as IPersonVisitorInfo, questStage))
                        {
                            break;
                        }

						var icon        = OverheadIconHolderForPerson(personInfo);
						var uiData      = new OverheadUIDataCharacter();

						if (questStage.Value == QuestStage.Completed)
						{
							var quest = questsInteractionProvider.GetVisitorQuest(actorId);
							if (quest != null && quest.ShouldBecomeSportsman)
							{
								uiData.state = OverheadUIDataCharacter.State.BecameSportsmen;
							}
							else
							{
								uiData.state = OverheadUIDataCharacter.State.Gold;
							}
						}
						else
						{
							uiData.state = OverheadUIDataCharacter.State.Complete;
						}

						uiData.ApplyData(icon.instance);
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						icon.icon.FrontIcon = (actorId == logic.selectedCharacterId);
						actor.SetOverheadUIIcon(icon, true);

						break;
					}
					else if (personInfo is IPersonJuicerInfo)
					{
						// Juicers show Gold only once their quest stage is Completed.
						var questStage = logic.GetQuestStage(actor.id);
						if (questStage == null || questStage.Value != QuestStage.Completed)
						{
							break;
						}

						var icon = OverheadIconHolderForPerson(personInfo);
						var uiData = new OverheadUIDataCharacter
						{
							state = OverheadUIDataCharacter.State.Gold
						};

						uiData.ApplyData(icon.instance);
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						icon.icon.FrontIcon = (actorId == logic.selectedCharacterId);
						actor.SetOverheadUIIcon(icon, true);

						break;
					}
					else if (personInfo is IPersonSportsmanInfo)
					{
						// Sportsmen always show Complete after an exercise.
						var icon = new OverheadIconInstanceHolder<SingleActionIcon>(CharacterOverheadIconPrefab);
						var uiData = new OverheadUIDataCharacter();

						uiData.state = OverheadUIDataCharacter.State.Complete;

						uiData.ApplyData(icon.instance);
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						icon.icon.FrontIcon = (actorId == logic.selectedCharacterId);
						actor.SetOverheadUIIcon(icon, true);

						break;
					}

				} break;

                // During a workout only juicers get icons; other types keep theirs unchanged.
                case PersonState.Workout:
				{
					if (!(personInfo is IPersonJuicerInfo))
					{
						break;
					}
					actor.RemoveOverheadUIIcon();

					var juiceQuest = questsInteractionProvider.GetJuiceQuest(actor.id);
					if (juiceQuest == null)
					{
						break;
					}

					// The selected juicer shows the order icon in front while the juice quest is
					// not completed.
					if (actorId == logic.selectedCharacterId)
					{
						if (!juiceQuest.Completed)
						{
							juicerOrderIcon.icon.FrontIcon = true;
							actor.SetOverheadUIIcon(juicerOrderIcon, true);
						}
					}
					else if (juiceQuest.IsNew)
					{
						// An unselected juicer with a new quest shows Question.
						var uiData = new OverheadUIDataCharacter
						{
							state = OverheadUIDataCharacter.State.Question
						};
						var icon = OverheadIconHolderForPerson(personInfo);
						uiData.ApplyData(icon.instance);
						icon.icon.FrontIcon = false;
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						actor.SetOverheadUIIcon(icon, true);
					}
					else if (!juiceQuest.Completed && juiceQuest.ReadyToComplete)
					{
						// An unselected juicer whose quest can be completed shows a shaking
						// TimequestNew icon at scale 1.
						var uiData = new OverheadUIDataCharacter
						{
							state = OverheadUIDataCharacter.State.TimequestNew
						};
						var icon = new OverheadIconInstanceHolder<SingleActionAnimatedIcon>(CharacterOverheadAnimatedIconPrefab);
						uiData.ApplyData(icon.instance);
						icon.icon.FrontIcon = false;
						icon.icon.scaleRatio = 1.0f;
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						actor.SetOverheadUIIcon(icon, true);
						actor.overheadUIIcon.GetComponent<SingleActionAnimatedIcon>().curAnimation = SingleActionAnimatedIcon.Animations.Shaking;
					}

					// Set last, so a completed quest whose exercise id matches the current workout
					// exercise ends with Gold.
					if (juiceQuest.Completed && juiceQuest.ExerciseCompleteId == personInfo.workoutExercise.id)
					{
						var uiData = new OverheadUIDataCharacter
						{
							state = OverheadUIDataCharacter.State.Gold
						};
						var icon = OverheadIconHolderForPerson(personInfo);
						uiData.ApplyData(icon.instance);
						icon.icon.FrontIcon = false;
						icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
						actor.SetOverheadUIIcon(icon, true);
					}
				} break;

                // Sentenced characters never show an icon.
                case PersonState.Sentenced:
				{
					actor.RemoveOverheadUIIcon();
				} break;
			}
		}

        /// <summary>
        /// Removed from the ready-to-skip list before base destroys the actor, so the coroutine
        /// never picks it.
        /// </summary>
        public override void DestroyCharacterRequest(int id)
        {
			if (Actors.TryGetValue(id, out var actor) && readyToSkipActors.Contains(actor))
			{
				readyToSkipActors.Remove(actor);
			}
            base.DestroyCharacterRequest(id);
		}

		/// <summary>
		/// Once the exercise ends the actor no longer needs a timer icon.
		/// </summary>
		public override void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
			base.EndExerciseRequest(id, equipmentId, exercise, initiator, flags);

			if (Actors.TryGetValue(id, out var actor) && readyToSkipActors.Contains(actor))
			{
				readyToSkipActors.Remove(actor);
			}
		}

		/// <summary>
		/// A trainer is selected as soon as it enters, if it has an actor.
		/// </summary>
		protected override void OnTrainerEnter(int id)
		{
			if (Actors.TryGetValue(id, out var actor))
			{
				SelectCharacter(id);
			}
		}

		/// <summary>
		/// Returns true only when it set an icon. It returns false when the stage is not Completed,
		/// no quest exists, or the visitor will become a sportsman. An active multiplier above 1
		/// shows the active badge. Otherwise, if the possible multiplier is above 1 and a rewarded
		/// video is available, a button is offered; e.g. active 1, possible 2, video ready shows
		/// the button.
		/// </summary>
		private bool SetRewardMultiplierOverhead(ICharacterActor actor, IPersonVisitorInfo visitorInfo, QuestStage? questStage)
		{
			int actorId = actor.id;

			if (questStage == null || questStage.Value != QuestStage.Completed)
            {
                return false;
            }

			var visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
			if (visitorQuest == null)
            {
                return false;
            }

			var reward = visitorQuest.Reward;

			if (visitorQuest.ShouldBecomeSportsman)
			{
				return false;
			}
			// Placement data whose PlacementStr is used both to check availability and to show the
			// video.
			var doubleCoins = DataTables.instance.RewardedVideosPlacements.DoubleCoins;
			var rewardMultiplierActive = visitorQuest.GetActiveCoinsMultiplier() > 1;
			var showRewardMultiplier = !rewardMultiplierActive && visitorQuest.GetPossibleCoinsMultiplier() > 1 && AdsInteractionProvider.IsRewardedVideoAvailable(doubleCoins.PlacementStr);
			if (!rewardMultiplierActive && !showRewardMultiplier)
			{
				return false;
			}

			var icon = new OverheadIconInstanceHolder<SingleActionIconWithRewardMultiplier>(CharacterOverheadIconWithRewardMultiplierPrefab);
			var uiData = new OverheadUIDataCharacter()
			{
				state = OverheadUIDataCharacter.State.Gold
			};
			if (rewardMultiplierActive)
			{
				icon.instance.ActiveMultiplier = true;
            }
			else
			{
				icon.instance.RewardMultiplier = true;
				icon.instance.onRewardMultiplierClick.RemoveAllListeners();
				// The quest is fetched again after the video, not taken from the captured value.
				// On success the multiplier is activated and the quest is claimed. Deselect then
				// select runs whatever the result, so the icon and HUD are rebuilt.
				icon.instance.onRewardMultiplierClick.AddListener(() =>
				{
					AdsInteractionProvider.ShowRewardedVideo((result) =>
					{
						if (result)
						{
							visitorQuest = questsInteractionProvider.GetVisitorQuest(actorId);
							if (visitorQuest != null)
							{
								visitorQuest.ActivateCoinsMultiplier();
								logic.ClaimQuestRequest(actorId);
							}
							else
							{
								Debug.LogError($"Failed to get Visitor quest for actor id '{actorId}' to activate coins multiplier.");
							}
						}
						logic.DeselectCharacterIfSelectedRequest(actorId);
						logic.SelectCharacterRequest(actorId);
					}, doubleCoins.PlacementStr);
				});
			}
			uiData.ApplyData(icon.instance);
			icon.instance.onClick.RemoveAllListeners();
			icon.instance.onClick.AddListener(() => OnOverheadUIClickSelectCharacter(actorId));
			icon.icon.FrontIcon = (actorId == logic.selectedCharacterId);
			actor.SetOverheadUIIcon(icon, true);

			return true;
		}

        /// <summary>
        /// Shows a jumping timer icon in front, but only if the person has a Skippable. The actor
        /// stays in readyToSkipActors until its exercise ends, is sped up or is destroyed.
        /// </summary>
        private void SetReadyToSkipOverhead(ICharacterActor actor)
		{
	        var brokenSkippable = actor.personInfo.Skippable;

	        if (brokenSkippable != null)
	        {
		        var actorId = actor.id;

				var icon = new OverheadIconInstanceHolder<AnimatedActionIcon>(CharacterOverheadFadingIconPrefab);
				var uiData = new OverheadUIDataCharacter(){state = OverheadUIDataCharacter.State.Timer};
				uiData.ApplyData(icon.instance);
				icon.instance.animationType = AnimatedActionIcon.AnimationType.JumpingTimer;
				icon.instance.onClick.RemoveAllListeners();
                // Clicking starts the asynchronous skip and removes the icon without waiting for
                // the result.
                icon.instance.onClick.AddListener(() =>
				{
					brokenSkippable.TrySkipAsync();
                    icon.Cleanup();
				});
				icon.icon.FrontIcon = true;
				actor.SetOverheadUIIcon(icon, true);
	        }
        }

        /// <summary>
        /// Opening a window that is modal or hides overhead UI clears any selection; passing
        /// InvalidId lets logic deselect whoever is selected.
        /// </summary>
        private void OnWindowOpened(bool isModal, bool hideOverheadUI)
        {
            if (isModal | hideOverheadUI)
            {
                logic.DeselectCharacterIfSelectedRequest(PersonData.InvalidId);
            }
        }

        /// <summary>
        /// The cursor is switched off before moving and on again after, so its enable-time
        /// behaviour runs again at the new spot.
        /// </summary>
        private void SetCursorAnimation(Transform transform, Vector3 position)
        {
            if (moveDestinationCursorInstance != null)
            {
                moveDestinationCursorInstance.SetActive(false);
                moveDestinationCursorInstance.transform.SetParent(transform, false);
                moveDestinationCursorInstance.transform.position = position;
                moveDestinationCursorInstance.SetActive(true);
            }
        }

		/// <summary>
		/// Ignored while a PopUp is current. With a selected actor, the hit point is converted to
		/// room-local space and rounded to room coordinates for a move request; the cursor appears
		/// only if logic accepts the move. Without a selection the cursor is just shown at the
		/// click point.
		/// </summary>
		private void OnFloorPointerClick(PointerEventData eventData, RoomType roomName)
		{
			if (gui.windows.GetCurrentType() is PopUp)
			{
				return;
			}

			// Get reference to the current visible room to avoid extra lag in follow-up calls
			var     room    = clubInteractionProvider.activeRoom;
			if (room != null && room.RoomConductor != null && logic != null)
			{
				Vector3 worldPos;

				// worldPos is assigned inside the call argument and reused for the cursor.
				if (logic.hasSelection && Actors.TryGetValue(logic.selectedCharacterId, out var characterActor))
				{
					// Transform to room-space is needed because RoomConductor positions is relative to clubObject (in other words it's "local" coordinates)
					var localPos = room.RoomObject.transform.InverseTransformPoint(worldPos = eventData.pointerPressRaycast.worldPosition);

					// The cursor is parented to the moving actor's room object, not the clicked
					// room.
					if (logic.MoveCharacterRequest(logic.selectedCharacterId, room.RoomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(localPos)))
					{
						SetCursorAnimation(characterActor.roomConductor.roomObject.transform, worldPos);
					}
				}
				else
				{
					SetCursorAnimation(room.RoomConductor.roomObject.transform, worldPos = eventData.pointerPressRaycast.worldPosition);
				}
			}
		}

		/// <summary>
		/// Any overhead icon click selects its character if needed and then always asks logic to
		/// claim the quest.
		/// </summary>
		private void OnOverheadUIClickSelectCharacter(int actorId)
		{
			if (logic.selectedCharacterId != actorId)
			{
				logic.SelectCharacterRequest(actorId);
			}

			logic.ClaimQuestRequest(actorId);
		}

		/// <summary>
		/// Out-of-range indices return null instead of throwing.
		/// </summary>
		private GameObject GetCursorInstance(CharacterCursorType type)
		{
			int index = (int)type;
			return (index >= 0 && index < instancedCursors.Length ? instancedCursors[index] : null);
		}

		/// <summary>
		/// The selected id is read when the kick is requested, so later selection changes don't
		/// affect which visitor the confirm button kicks.
		/// </summary>
		private void KickSelectedVisitor()
		{
			int selectedCharId = characterInteractionProvider.selectedCharacterId;

			gui.confirmWnd.OnCustom(Loc.Get("confirmSkipVisitorHeader"), Loc.Get("confirmSkipVisitorMessage"));

			// Nothing is kicked if nobody was selected.
			gui.confirmWnd.OnConfirm = () =>
			{
				if (selectedCharId != PersonData.InvalidId)
				{
					characterInteractionProvider.KickVisitor(selectedCharId);
				}
			};
		}

		/// <summary>
		/// Claims only when some character is selected.
		/// </summary>
		private void OnVisitorPanelClaimVisitorQuest()
		{
			if (logic.selectedCharacterId != PersonData.InvalidId)
			{
				logic.ClaimQuestRequest(logic.selectedCharacterId);
			}
		}

        /// <summary>
        /// Each pass waits readyToSkipSwitchingLagTime. If the list is not empty and no queued
        /// actor has an active overhead icon, the first actor gets a timer icon. E.g. with two
        /// queued actors and the first still showing its Angry icon, nothing happens until that
        /// icon hides.
        /// </summary>
        IEnumerator ReadyToSkipProcessingJob()
        {
            while (true)
            {
                if (readyToSkipSwitchingLagTime > 0)
                {
                    yield return new WaitForSeconds(readyToSkipSwitchingLagTime);
                }
                else
                {
				    yield return null;
                }

                if (readyToSkipActors.Any())
                {
                    if (readyToSkipActors.All(i => i.overheadUIIcon == null || !i.overheadUIIcon.gameObject.activeSelf))
                    {
                        SetReadyToSkipOverhead(readyToSkipActors[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Juicers get the panel only when their quest stage is Completed and their current workout
        /// exercise id matches the juice quest's exercise; other person types always get it.
        /// </summary>
        private void ShowSkipPanel(IPersonInfo personInfo)
		{
			var showSkipPanel = false;
			if (personInfo is IPersonJuicerInfo)
			{
				var quest = logic.GetQuestStage(personInfo.id);
				if (quest != null && quest.Value == QuestStage.Completed)
				{
					var questLogic = questsInteractionProvider.GetJuiceQuest(personInfo.id);
					if (questLogic != null && personInfo.workoutExercise != null && personInfo.workoutExercise.id == questLogic.ExerciseId)
					{
						showSkipPanel = true;
					}
				}
			}
			else
			{
				showSkipPanel = true;
			}

			if (!showSkipPanel)
			{
				return;
			}

			var skippable = personInfo.Skippable;
			if (skippable != null)
			{
				var personId = personInfo.id;
				// The panel is given a check that becomes true once another character is selected,
				// and the label differs for juicers and exercisers.
				gui.hud.skipPanel.Display(skippable, false, () => logic.selectedCharacterId != personId, null, (personInfo is IPersonJuicerInfo ? Loc.Get("idEating") : Loc.Get("idDoingExercise")));
			}
		}

		/// <summary>
		/// Deferred through DelayedInvoke; the actor's current personInfo is re-read when it runs.
		/// Idle visitors, trainer clients and trainers enable the selector only if they are
		/// player-controllable and trainable, while other states hide it. A workout opens the skip
		/// panel.
		/// </summary>
		private void OnCharacterSelected_HUDUpdate(IPersonInfo personInfo, bool focus)
		{
			var id = personInfo.id;

			DelayedInvoke(delegate
			{
				if (Actors.TryGetValue(id, out var actor))
				{
					personInfo = actor.personInfo;

					if (personInfo is IPersonVisitorInfo || personInfo is IPersonTrainerClientInfo || personInfo is IPersonTrainerInfo)
					{
						if (personInfo.state == PersonState.Idle)
						{
							gui.hud.exerciseSelectorPanel.SetActiveMode((personInfo.isPlayerControllable && personInfo.canBeTrainedByPlayer));
						}
						else
						{
							gui.hud.exerciseSelectorPanel.Hide();
						}

					}

					if (personInfo.state == PersonState.Workout)
					{
						ShowSkipPanel(personInfo);
					}
				}

			}, 0);
		}

		/// <summary>
		/// Runs immediately, unlike the other HUD handlers, and turns the selector off only for
		/// visitors and trainer clients.
		/// </summary>
		private void OnCharacterDeselected_HUDUpdate(IPersonInfo personInfo)
		{
			var id = personInfo.id;

			if (Actors.TryGetValue(id, out var actor))
			{
				personInfo = actor.personInfo;

				if (personInfo is IPersonVisitorInfo || personInfo is IPersonTrainerClientInfo)
				{
					gui.hud.exerciseSelectorPanel.SetActiveMode(false);
				}
			}
		}

		/// <summary>
		/// For the selected visitor or trainer client, the selector is hidden unless the exercise
		/// starts or ends offline.
		/// </summary>
		private void OnStartExercise_HUDUpdate(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
		{
			var id = personInfo.id;

			DelayedInvoke(delegate
			{
				if (Actors.TryGetValue(id, out var actor))
				{
					personInfo = actor.personInfo;

					if (personInfo.id == logic.selectedCharacterId)
					{
						if ((flags & (ExerciseFlags.StartsInOffline | ExerciseFlags.EndsInOffline)) == 0)
						{
							if (personInfo is IPersonVisitorInfo || personInfo is IPersonTrainerClientInfo)
							{
								gui.hud.exerciseSelectorPanel.Hide();
							}
						}
					}
				}
			}, 0);
		}

		/// <summary>
		/// For the selected character, a switch hides the selector for visitors and trainer clients
		/// and shows the skip panel again during a workout.
		/// </summary>
		private void OnSwitchExercise_HUDUpdate(IPersonInfo personInfo, int exerciseAnimation, float speed)
		{
            var id = personInfo.id;

            DelayedInvoke(delegate
			{
				if (Actors.TryGetValue(id, out var actor))
				{
					personInfo = actor.personInfo;

					if (personInfo.id == logic.selectedCharacterId)
					{
						if (personInfo is IPersonVisitorInfo || personInfo is IPersonTrainerClientInfo)
						{
							gui.hud.exerciseSelectorPanel.Hide();
						}

						if (personInfo.state == PersonState.Workout)
						{
							ShowSkipPanel(personInfo);
						}
					}
				}
			},
			0);
		}

		/// <summary>
		/// The skip panel closes only when the ending exercise belongs to the selected character.
		/// </summary>
		private void OnEndExercise_HUDUpdate(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
		{
            var id = personInfo.id;

            DelayedInvoke(delegate
			{
				if (Actors.TryGetValue(id, out var actor))
				{
					personInfo = actor.personInfo;

					if (personInfo.id == logic.selectedCharacterId)
					{
						gui.hud.skipPanel.Hide();
					}
				}
			},
			0);
		}

		#endregion

	}
}
