/*
 * Keeps a dictionary of character actors keyed by person id. Logic-side requests use it to create,
 * move, teleport, exercise, emote, transfer and destroy those actors, and a request for an unknown
 * id is either ignored or logged. World, look-at and spawn positions come from injected getters.
 * Events are raised for selection, creation, removal and exercise start, switch and end. Overhead
 * UI refreshes go through a virtual hook that this class leaves empty. Awake builds runtime setup
 * data and subscribes to room activation events, OnDestroy unsubscribes them, and Start registers
 * the instance as IActorsProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace GalraLio.MyGym.Presentation.Facades
{
    public abstract class PresentationCharacterManagerBase :
        BasePresenter<IPresentationCharacterManager, ILogicPersonManager>,
        IPresentationCharacterManager,
        ICharacterInteractionProvider,
        IActorsProvider,
        ICharacterActorSharedDataProvider
    {
        [Header("Actor customization")]
        [FormerlySerializedAs("actorSettings")]
        [SerializeField]
        public CharacterActorSettings ActorSettings;

        [Header("Overhead UI")]
        [FormerlySerializedAs("characterOverheadIconPrefab")]
        [SerializeField]
        protected SingleActionIcon CharacterOverheadIconPrefab;

        [FormerlySerializedAs("characterOverheadIconWithRewardMultiplierPrefab")]
        [SerializeField]
        protected SingleActionIconWithRewardMultiplier CharacterOverheadIconWithRewardMultiplierPrefab;

        [FormerlySerializedAs("characterOverheadAnimatedIconPrefab")]
        [SerializeField]
        protected SingleActionAnimatedIcon CharacterOverheadAnimatedIconPrefab;

        [FormerlySerializedAs("characterOverheadFadingIconPrefab")]
        [SerializeField]
        protected AnimatedActionIcon CharacterOverheadFadingIconPrefab;

        [Header("Characters setup settings")]
        [FormerlySerializedAs("charactersSetupDataSet")]
        [SerializeField]
        protected CharactersSetupDataSet CharactersSetupDataSet;

        [FormerlySerializedAs("charTrainClientOverheadIconPrefab")]
        [SerializeField]
        protected SingleActionIcon CharTrainClientOverheadIconPrefab;

        [FormerlySerializedAs("hintTextIconPrefab")]
        [SerializeField]
        protected HintTextIcon HintTextIconPrefab;

        /// <summary>
        /// Live actors keyed by person id. Entries are added only in DoCreateCharacter and removed
        /// only in DestroyCharacterRequest, so CreateCharacterRequest can reject an id that is
        /// already present.
        /// </summary>
        protected readonly Dictionary<int, ICharacterActor> Actors = new Dictionary<int, ICharacterActor>();
        protected CameraController CameraController;
        /// <summary>
        /// Built in Awake from CharactersSetupDataSet.charactersSetupData.
        /// FindRuntimeCharacterSetupData depends on index i here matching index i of that source
        /// array.
        /// </summary>
        private RuntimeCharacterSetupData[] runtimeCharacterSetupData;


        /// <summary>
        /// The base version returns null for every cursor type.
        /// </summary>
        public virtual GameObject GetCursorObject(CharacterCursorType type) => null;

        [Inject]
        public IWorldPositionGetter WorldPositionGetter { private get; set; }

        [Inject]
        public ILookAtPositionGetter LookAtPositionGetter { private get; set; }

        [Inject]
        public ISpawnPositionGetter SpawnPositionGetter { private get; set; }

        /// <summary>
        /// Returns true in every case, so callers such as TeleportCharacterRequest always go on to
        /// use the position.
        /// </summary>
        public bool GetWorldPositionForDestination(
            IPersonView forPerson,
            Destination destination,
            out Vector3 worldPosition
        )
        {
            // The position comes entirely from the injected getter, so this fails if
            // WorldPositionGetter was never injected.
            worldPosition = WorldPositionGetter.GetWorldPositionOf(destination, forPerson);
            return true;
        }

        public event OnCharacterSelected onCharacterSelected;
        public event OnCharacterDeselected onCharacterDeselected;
        public event OnCharacterCreated onCharacterCreated;
        public event OnCharacterRemoved onCharacterRemoved;
        public event OnStartExercise onStartExercise;
        public event OnSwitchExercise onSwitchExercise;
        public event OnEndExercise onEndExercise;

        int ICharacterInteractionProvider.selectedCharacterId => logic.selectedCharacterId;
        public virtual void KickVisitor(int id) { }
        public virtual void ClaimQuest(int id) { }
        /// <summary>
        /// Returns null for PersonData.InvalidId without looking in the dictionary, and also when
        /// no actor is registered for the id.
        /// </summary>
        public ICharacterActor GetCharacterActorBy(int id) =>
            id == PersonData.InvalidId || !Actors.TryGetValue(id, out ICharacterActor actor) ? null : actor;

        /// <summary>
        /// The base version refuses every selection by returning false, and DeselectCharacter does
        /// nothing.
        /// </summary>
        public virtual bool SelectCharacter(int id) => false;
        public virtual void DeselectCharacter(int id) { }

        CharacterPortrait ICharacterInteractionProvider.GetPortrait(PersonAppearance appearance, string typeName)
        {
            // Yields null when no setup entry matches the appearance and type name. Otherwise the
            // portrait is created under this transform, using the material policy named in
            // ActorSettings.
            return FindRuntimeCharacterSetupData(appearance, typeName)?.CreatePortrait(transform, appearance, ActorSettings.portraitMaterialPolicyName);
        }

        /// <summary>
        /// This id-based overload logs a warning instead of throwing, which suits deferred callers
        /// whose actor may have been destroyed before they run.
        /// </summary>
        public void UpdateOverheadUi(int actorId)
        {
            if (Actors.TryGetValue(actorId, out ICharacterActor actor))
                UpdateOverheadUi(actor);
            else Debug.LogWarning($"there is no such actor {actorId}");
        }

        public ICharacterActor CreateCharacterRequest(Person person, Destination spawnDestination)
        {
            int id = person.id;
            // A duplicate id returns null and creates nothing, so no event is raised.
            if (Actors.ContainsKey(id))
                return null;
            IRoomView room = clubInteractionProvider.GetRoom(person.roomName);
            // If computing the spawn point or creating the actor throws, creation is retried at
            // the room origin. RoomCoordinates.Zero is mapped to room-local space and then to
            // world space through the room object's transform, with identity rotation.
            try
            {
                CalculateSpawnDestinationCoordinates(spawnDestination, room, out Vector3 worldPosition, out Quaternion rotation);
                return DoCreateCharacter(person, room, worldPosition, rotation);
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogError("Failed to create character at specified destination.");
                return DoCreateCharacter(
                    person,
                    room,
                    room.RoomConductor.roomObject.transform.TransformPoint(
                        room.RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(RoomCoordinates.Zero)),
                    Quaternion.identity);
            }
        }

        public virtual void DestroyCharacterRequest(int id)
        {
            // The actor is destroyed and removed, its position handler is detached, and only then
            // is onCharacterRemoved raised. An unknown id does nothing.
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.Destroy();
                Actors.Remove(id);
                actor.onCharacterActorPositionUpdated -= OnCharacterActorPositionUpdated;
                onCharacterRemoved?.Invoke(id);
            }
        }

        public virtual void MoveCharacterRequest(
            int id,
            Destination destination,
            IMovementSettingsInfo movementSettingsInfo,
            Action<int, MovementResult> onComplete)
        {
            // For an unknown id this only logs an error, and onComplete is not invoked.
            if (Actors.TryGetValue(id, out ICharacterActor actor))
                actor.Move(destination, movementSettingsInfo, onComplete);
            else Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
        }

        public virtual void StopCharacterRequest(int id)
        {
            // An unknown id is ignored without logging.
            if (Actors.TryGetValue(id, out ICharacterActor actor))
                actor.StopMovement();
        }

        public virtual void TeleportCharacterRequest(int id, Destination destination)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // The check always passes because GetWorldPositionForDestination always returns
                // true.
                if (GetWorldPositionForDestination(actor, destination, out Vector3 worldPosition))
                    actor.TeleportTo(worldPosition);
            }
            else Debug.LogErrorFormat("Character actor with id {0} not found! Cannot move to destination.", id);
        }

        public virtual void ChangeCharacterMovementModeRequest(int id, MovementMode mode)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
                actor.ChangeMovementMode(mode);
        }

        public virtual void TransferCharacterRequest(int id, RoomType newRoomName)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // The room is looked up by the enum member's name, so RoomType names must match
                // the room names known to clubInteractionProvider.
                IRoomView room = clubInteractionProvider.GetRoom(newRoomName.ToString());
                actor.TransferToRoom(room.RoomConductor);
                // The display mode is taken from the destination room, and the overhead UI is then
                // refreshed for the new context.
                actor.SetDisplayMode(room.ActorsDisplayMode);
                UpdateOverheadUi(actor);
            }
        }

        public virtual void StartExerciseRequest(
            int id,
            int equipmentId,
            int exerciseTier,
            int exerciseAnimation,
            ExerciseInitiator initiator,
            TimeSpan duration,
            ExerciseFlags flags,
            float speed)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // The exercise is only queued on the actor. The overhead UI refresh and
                // onStartExercise both run immediately, without waiting for the queued exercise to
                // play.
                actor.QueueEquipmentExercise(
                    equipmentId,
                    equipmentInteractionProvider,
                    exerciseTier,
                    exerciseAnimation,
                    initiator,
                    duration,
                    flags,
                    speed);
                UpdateOverheadUi(actor);
                SendStartExerciseEvent(actor.personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
            }
        }

        public virtual void SwitchExerciseRequest(
            int id, int exerciseTier, int exerciseAnimation, float speed)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueueSwitchEquipmentExercise(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed);
                // The icon is cleared now, and the refresh is deferred through DelayedInvoke with
                // a zero delay. The deferred refresh goes through the id overload, so an actor
                // removed in the meantime only produces a warning.
                actor.RemoveOverheadUIIcon();
                DelayedInvoke(() => UpdateOverheadUi(id), 0f);
                onSwitchExercise?.Invoke(actor.personInfo, exerciseAnimation, speed);
            }
        }

        public virtual void EndExerciseRequest(
            int id,
            int equipmentId,
            Data.Exercise exercise,
            ExerciseInitiator initiator,
            ExerciseFlags flags)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                actor.QueueEquipmentExerciseEnd(equipmentId, equipmentInteractionProvider, flags);
                // With no quest (null) there is no emote. InProgress plays the hand-applause emote
                // with loop count 1 and no turn toward the camera; if the exercise was skipped,
                // logic is also asked to select the character. Completed queues WaveShake with
                // loop count -1 and turns toward the camera.
                QuestStage? questStage = logic.GetQuestStage(id);
                if (questStage.HasValue)
                {
                    if (questStage == QuestStage.InProgress)
                    {
                        if ((flags & ExerciseFlags.Skipped) != 0)
                            logic.SelectCharacterRequest(id);
                        actor.QueuePlayEmoteAnimation(AnimationSocial.ApplauseHands, 1, false);
                    }
                    else if (questStage == QuestStage.Completed)
                    {
                        actor.QueuePlayEmoteAnimation(AnimationSocial.WaveShake, -1, true);
                    }
                }
                // The UI refresh and onEndExercise run after the end of the exercise is queued,
                // whatever the quest outcome.
                UpdateOverheadUi(actor);
                SendEndExerciseEvent(actor.personInfo, equipmentId, exercise, initiator, flags);
            }
        }

        public virtual void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount,
            bool rotateTowardsCamera, Action onComplete)
        {
            // An unknown id is ignored, and onComplete is then never called.
            if (Actors.TryGetValue(id, out ICharacterActor actor))
                actor.QueuePlayEmoteAnimation(animationId, loopCount, rotateTowardsCamera, onComplete);
        }

        public virtual void PersonLookAtRequest(int id, Destination lookAtDestination, Action onComplete)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                Vector3 lookAtPosition = LookAtPositionGetter.GetLookAtPositionFor(lookAtDestination, actor);
                actor.QueueLookAt(lookAtPosition, onComplete);
            }
            else
            {
                UnityEngine.Debug.LogErrorFormat("Character actor with id {0} not found! Cannot look at destination.", id);
                // Unlike MoveCharacterRequest, this invokes onComplete even when the actor is
                // missing, so a caller waiting on the callback still proceeds.
                onComplete?.Invoke();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // This must run before any creation or portrait request, because
            // FindRuntimeCharacterSetupData indexes this array. CameraController is read from
            // Camera.main.
            runtimeCharacterSetupData = CharacterSetupDataExctractor.ToRuntimeFrom(CharactersSetupDataSet.charactersSetupData);
            CameraController = Camera.main.GetComponent<CameraController>();
            // Room events are subscribed only when a club provider is present, and OnDestroy
            // applies the same check when unsubscribing.
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent += OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent += OnRoomActivatedEvent;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Registers this instance in the binder as IActorsProvider once base.Start has run.
            Binder.Bind<IActorsProvider>().ToValue(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (clubInteractionProvider != null)
            {
                clubInteractionProvider.onRoomDeactivatedEvent -= OnRoomDeactivatedEvent;
                clubInteractionProvider.onRoomActivatedEvent -= OnRoomActivatedEvent;
            }
        }

        public void OnCharacterStateChangedEvent(int id, PersonState oldState, PersonState newState)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // Trainers react only to the Refused state. Leaving Refused removes the icon, and
                // entering it refreshes the UI.
                if (actor.personInfo is IPersonTrainerInfo)
                {
                    if (oldState == PersonState.Refused)
                        actor.RemoveOverheadUIIcon();
                    else if (newState == PersonState.Refused)
                        UpdateOverheadUi(actor);
                }
                else
                {
                    // Non-trainers react only on entering ExerciseComplete from any state except
                    // Workout. For example, Idle to ExerciseComplete runs the quest emotes, while
                    // Workout to ExerciseComplete does nothing here. The emotes are the same as in
                    // EndExerciseRequest, without the skipped-exercise selection.
                    if (newState == PersonState.ExerciseComplete && oldState != PersonState.Workout)
                    {
                        QuestStage? questStage = logic.GetQuestStage(id);
                        if (questStage.HasValue)
                        {
                            if (questStage == QuestStage.InProgress)
                            {
                                actor.QueuePlayEmoteAnimation(AnimationSocial.ApplauseHands, 1, false);
                            }
                            else if (questStage == QuestStage.Completed)
                            {
                                actor.QueuePlayEmoteAnimation(AnimationSocial.WaveShake, -1, true);
                            }
                        }
                        UpdateOverheadUi(actor);
                    }
                }
            }
        }

        internal void OnCharacterEnteredRoomEvent(int id)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // Passes 1 when the person's room is the currently active room and 0.25 otherwise.
                Sound.instance.NewVisitor(actor.personInfo.roomName == clubInteractionProvider.activeRoomName
                    ? 1f
                    : .25f);
                actor.QueuePlayEmoteAnimation(AnimationSocial.ThinkingOverheadJoy, 1, true);
                UpdateOverheadUi(actor);
                // Trainers also trigger the OnTrainerEnter hook, after the emote and the UI
                // refresh.
                if (actor.personInfo is IPersonTrainerInfo)
                    OnTrainerEnter(id);
            }
        }

        internal void OnCharacterLeavingRoomEvent(int id, bool kicked)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // A kicked visitor just loses its icon. A visitor leaving on its own shows a
                // phrase picked at random from personsPhrases for 2.5 seconds, since the integer
                // Random.Range excludes its upper bound. Non-visitors only get a UI refresh.
                if (actor.personInfo is IPersonVisitorInfo)
                {
                    if (kicked)
                        actor.RemoveOverheadUIIcon();
                    else
                        ShowHintOverheadUiIcon(actor, Data.DataTables.instance.personsPhrases[UnityEngine.Random.Range(0, Data.DataTables.instance.personsPhrases.Length)].phrase_text, 2.5f);
                }
                else
                {
                    UpdateOverheadUi(actor);
                }
            }
        }


        internal void OnCharacterTypeChangedEvent(int id, IPersonInfo personInfo)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
            {
                // The type is updated before the refresh, so the overhead UI reflects the new
                // person info.
                actor.UpdateCharacterType(personInfo);
                UpdateOverheadUi(actor);
            }
        }

        internal void OnCharacterAppearanceChangedEvent(int id)
        {
            if (Actors.TryGetValue(id, out ICharacterActor actor))
                actor.UpdateAppearance();
        }

        /// <summary>
        /// Click, overhead UI and trainer-enter hooks are all empty here, and subclasses supply the
        /// behaviour.
        /// </summary>
        protected virtual void OnCharacterClick(int actorId, PointerEventData eventData) { }
        protected virtual void UpdateOverheadUi(ICharacterActor actor) { }
        protected virtual void OnTrainerEnter(int id) { }

        protected void SendCharacterSelectedEvent(IPersonInfo personInfo, bool focus)
        {
            onCharacterSelected?.Invoke(personInfo, focus);
        }

        protected void SendCharacterDeselectedEvent(IPersonInfo personInfo)
        {
            onCharacterDeselected?.Invoke(personInfo);
            // Besides raising the event, deselection notifies the HUD person panel directly.
            gui.hud.personPanel.OnCharacterDeselected();
        }

        private void SendStartExerciseEvent(
            IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            onStartExercise?.Invoke(personInfo, equipmentId, exerciseAnimation, initiator, duration, flags, speed);
        }

        private void SendEndExerciseEvent(IPersonInfo personInfo, int equipmentId, Data.Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags)
        {
            onEndExercise?.Invoke(personInfo, equipmentId, exercise, initiator, flags);
        }

        /// <summary>
        /// Coroutine that waits delay seconds of scaled time and then refreshes through the id
        /// overload, so an actor removed meanwhile only causes a warning.
        /// </summary>
        protected IEnumerator UpdateOverheadUiAfterDelayJob(int actorId, float delay)
        {
            yield return new WaitForSeconds(delay);
            UpdateOverheadUi(actorId);
        }

        /// <summary>
        /// Each call builds a new holder from HintTextIconPrefab and hands it to the actor.
        /// </summary>
        private void ShowHintOverheadUiIcon(ICharacterActor actor, string text, float autoHideDelay = -1f, Action onAutoHide = null)
        {
            OverheadIconInstanceHolder<HintTextIcon> hintOverheadUiIconHolder =
                new OverheadIconInstanceHolder<HintTextIcon>(HintTextIconPrefab);
            // A negative delay, such as the default -1, keeps the prefab's own autoHideDelay.
            if (autoHideDelay >= 0f) hintOverheadUiIconHolder.icon.autoHideDelay = autoHideDelay;
            hintOverheadUiIconHolder.instance.txtHint.text = text;
            // The hint is put in front only when this actor is the currently selected character.
            hintOverheadUiIconHolder.icon.FrontIcon = actor.id == logic.selectedCharacterId;
            hintOverheadUiIconHolder.icon.onAutoHide = onAutoHide;
            actor.SetOverheadUIIcon(hintOverheadUiIconHolder);
        }

        private ICharacterActor DoCreateCharacter(Person person, IRoomView room, Vector3 worldPosition, Quaternion rotation)
        {
            int id = person.id;
            // Setup data is matched by appearance and the runtime class name of the person, such
            // as the concrete Person subtype.
            RuntimeCharacterSetupData csd = FindRuntimeCharacterSetupData(person.appearance, person.GetType().Name);
            GameObject characterGameObject = Instantiate(csd.csd.characterPrefab);
            // Quotes, apostrophes, braces and parentheses are trimmed only from the ends of the
            // name. For id 7 and name "(Bob)", the result is "C:7 Bob".
            characterGameObject.name = string.Format(nameFormatString, id, person.name.Trim(NameTrimChars));
            ICharacterActor characterActor = characterGameObject.GetComponent<ICharacterActor>();
            // If the prefab has no ICharacterActor component, null is returned, and nothing is
            // subscribed, registered or announced.
            if (characterActor != null)
            {
                // This subscription is undone in DestroyCharacterRequest, while the click listener
                // is not removed there.
                characterActor.onCharacterActorPositionUpdated += OnCharacterActorPositionUpdated;
                characterActor.pointerClickEvent.AddListener(OnCharacterClick);
                characterActor.Init(this, id, person, room.RoomConductor, room.ActorsDisplayMode, csd, ActorSettings, worldPosition, rotation);
                // The actor is registered after Init, so GetCharacterActorBy cannot find it while
                // Init runs.
                Actors.Add(id, characterActor);
                // At creation only a Completed quest triggers an emote, the looping WaveShake.
                // InProgress plays no applause here, unlike the exercise-end paths.
                if (person.state == PersonState.ExerciseComplete)
                {
                    QuestStage? questStage = logic.GetQuestStage(id);
                    if (questStage.HasValue)
                    {
                        if (questStage == QuestStage.Completed)
                        {
                            characterActor.QueuePlayEmoteAnimation(AnimationSocial.WaveShake, -1, true);
                        }
                    }
                }
                // The UI is refreshed before onCharacterCreated, so listeners see an actor that is
                // already set up.
                UpdateOverheadUi(characterActor);
                onCharacterCreated?.Invoke(person);
                return characterActor;
            }
            return null;
        }

        private RuntimeCharacterSetupData FindRuntimeCharacterSetupData(PersonAppearance appearance, string typeName)
        {
            // Linear scan in which the first matching entry wins, so the order of the data set
            // decides overlaps. Returns null when nothing matches.
            for (int i = 0; i < CharactersSetupDataSet.charactersSetupData.Length; i++)
            {
                if (CharactersSetupDataSet.charactersSetupData[i].characterTypeKey.MatchPerson(appearance, typeName))
                    return runtimeCharacterSetupData[i];
            }

            return null;
        }

        /// <summary>
        /// Activation and deactivation both just reapply the room's current ActorsDisplayMode.
        /// </summary>
        private void OnRoomActivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        private void OnRoomDeactivatedEvent(string roomName)
        {
            UpdateActorsDisplayMode(roomName);
        }

        private void UpdateActorsDisplayMode(string roomName)
        {
            DisplayMode displayMode = clubInteractionProvider.GetRoom(roomName).ActorsDisplayMode;
            foreach (ICharacterActor actor in Actors.Values)
            {
                // Only actors whose person belongs to that room are updated.
                if (actor.personInfo.roomName == roomName)
                    actor.SetDisplayMode(displayMode);
            }
        }

        private void CalculateSpawnDestinationCoordinates(Destination spawnDestination, IRoomView room, out Vector3 worldPosition, out Quaternion rotation)
        {
            (worldPosition, rotation) = SpawnPositionGetter.GetSpawnPositionFor(spawnDestination, room: room);
        }

        private void OnCharacterActorPositionUpdated(int id, RoomCoordinates position, float heading)
        {
            // Position updates reach logic only when it is a LogicPersonManagerGame; otherwise
            // they are dropped.
            if (logic is LogicPersonManagerGame logicPersonManagerGame)
                logicPersonManagerGame.OnCharacterPositionUpdated(id, position, heading);
        }

        private static readonly char[] NameTrimChars = { '"', '\'', '{', '}', '(', ')' };
        private static readonly string nameFormatString = "C:{0} {1}";
    }
}
