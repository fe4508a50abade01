/*
 * Drives one gym character on screen. It moves the character over a NavMesh through a
 * NavigationController, plays idle, walking, social and equipment animations through a body
 * controller, and manages the selection cursor, render layer and portrait. Movement starts,
 * emotes, timed rotations and exercise start, switch and end are wrapped as coroutine jobs and
 * handed to a JobsQueue built in Init; every job waits one frame before acting. Movement results
 * go back through one pending callback field, which ReportMovementCompleteResult clears before
 * calling, so each new result replaces the previous request. The runningExercise flag is the
 * shared state that movement, emote, look-at and exercise jobs check. Init has to run before the
 * other members, because it creates the queue and looks up the components they use.
 */
using System;
using System.Collections;
using System.Diagnostics;

using DG.Tweening;
using DG.Tweening.Core;
using JetBrains.Annotations;

using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.AnimatorHelpers;
using GalraLio.MyGym.View.NavigationHelpers;
using GalraLio.MyGym.View.Rooms;

using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// The int type argument is the id type; it is the id passed to movement callbacks and position
    /// events.
    /// </summary>
    public abstract class CharacterActor : Actor<int>, ICharacterActor, IPersonView
    {
        #region Public fields

        /// <summary>
        /// Set by Init and UpdateCharacterType and set to null in Destroy; its state chooses the
        /// area mask, link traversal mode, visibility and whether the selection cursor may show.
        /// </summary>
        public IPersonInfo personInfo { get; private set; }

        /// <summary>
        /// Raised by NotifyPositionUpdate with the id, rounded room coordinates and local Y
        /// rotation. This happens on navigation updates, navigation completion, stops that halt an
        /// active navigation, and room transfers.
        /// </summary>
        public event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

        /// <summary>
        /// Without an agent this returns -1, which as a Unity area mask has every bit set, so it
        /// matches every area.
        /// </summary>
        public int NavigationAreaMask
        {
            get
            {
                if (navMeshAgent == null)
                    return -1;
                return navMeshAgent.areaMask;
            }
        }

        public float NavigationAgentRadius
        {
            get
            {
                // Without an agent the radius reads as zero, so callers see a point-sized agent.
                if (navMeshAgent == null)
                    return 0f;

                return navMeshAgent.radius;
            }
        }

        public RuntimeCharacterSetupData RuntimeCharacterSetupData { get { return runtimeCharacterSetupData; } }

        public CharacterActorSettings ActorSettings { get { return actorSettings; } }

        public NavMeshAgent NavMeshAgent { get { return navMeshAgent; } }

        public Vector3 Position => base.position;

        /// <summary>
        /// Maps room coordinates into the room object's local space with the conductor's mapper,
        /// then to world space with the room transform; NotifyPositionUpdate does the reverse step,
        /// with rounding.
        /// </summary>
        public Vector3 ConvertRoomCoordinatesToWorldPoint(RoomCoordinates coordinates)
        {
            var pos = roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(coordinates);
            return roomConductor.roomObject.transform.TransformPoint(pos);
        }

        public PersonAppearance Appearance { get { return personInfo.appearance; } }

        public GameObject GameObject => gameObject;

        #endregion

        #region Serialized Fields
        [SerializeField]
        protected CharacterCursorType cursorType;

        [SerializeField]
        private NavigationController navigationController;

        [SerializeField]
        private AnimationCompleteRouter animationCompleteRouter;

        /// <summary>
        /// Seconds between re-resolving a dynamic destination in Update; 0.333 gives roughly three
        /// checks per second.
        /// </summary>
        [SerializeField]
        protected float dynamicPositionUpdateRate = 0.333f;
        #endregion

        #region Fields

        private RuntimeCharacterSetupData runtimeCharacterSetupData;

        private CharacterBodyController bodyController;

        private Animator animator;

        private NavMeshAgent navMeshAgent;

        private NavMeshObstacle navMeshObstacle;

        private CharacterActorSettings actorSettings;

        private GameObject assignedCursor;

        private CharacterPortrait portrait;

        /// <summary>
        /// Created in Init; every coroutine job of this actor is passed to it through QueueJob.
        /// </summary>
        private JobsQueue jobsQueue;

        /// <summary>
        /// The caller waiting for the current navigation. ReportMovementCompleteResult clears and
        /// calls it; StartMovementJob stores a new one only after navigation has started and the
        /// start-up rotation has finished.
        /// </summary>
        private Action<int, MovementResult> onMovementComplete;

        /// <summary>
        /// Layer captured in Awake; UpdateVisibility returns to it whenever the actor is not
        /// hidden.
        /// </summary>
        private int originalLayer;

        /// <summary>
        /// Last destination passed to Move. Update checks its IsDynamic flag, and
        /// CorrectMovementDestination reads its DistanceMultiplier.
        /// </summary>
        private Destination movementDestination;
        /// <summary>
        /// Last resolved world target. Update compares new resolutions against it to decide whether
        /// retargeting is worth it.
        /// </summary>
        private Vector3 movementWorldPosition;
        /// <summary>
        /// True while walking uses the velocity blend parameter instead of a fixed walk clip. It is
        /// cleared whenever navigation stops or completes.
        /// </summary>
        private bool blendAnimations;

        /// <summary>
        /// True from the end of StartEquipmentExerciseJob, or at once for exercises flagged
        /// EndsInOffline, until the matching exercise end. While it is set, StopMovement is ignored
        /// and the movement, emote and look-at jobs exit early.
        /// </summary>
        private bool runningExercise;

        /// <summary>
        /// Countdown to the next dynamic destination check; reset to dynamicPositionUpdateRate by
        /// Move and after each check.
        /// </summary>
        private float dynamicPositionUpdateTimeLeft;

        #endregion

        #region Properties

        public NavigationController NavigationController { get { return navigationController; } }

        /// <summary>
        /// Casts the base provider to the character interface; the cast throws InvalidCastException
        /// if the base holds a provider of another type.
        /// </summary>
        protected ICharacterActorSharedDataProvider sharedDataProvider
        {
            get { return (ICharacterActorSharedDataProvider)base.sharedDataProvider; }
        }

        #endregion

        #region Methods
        protected void Awake()
        {
            base.Awake();

            // Recorded before any UpdateVisibility call can move the object to the hidden layer,
            // so this stays the layer to restore.
            originalLayer = gameObject.layer;
        }

        protected void Start()
        {
        }

        protected void Update()
        {
            // All work here happens only while the navigation controller is enabled, that is,
            // while the character is navigating.
            if (navigationController != null && navigationController.enabled)
            {
                if (movementDestination.IsDynamic)
                {
                    dynamicPositionUpdateTimeLeft -= Time.deltaTime;
                    if (dynamicPositionUpdateTimeLeft <= 0f)
                    {
                        // The timer is reset before resolving, so a failed or skipped retarget
                        // still waits a full period before the next try.
                        dynamicPositionUpdateTimeLeft = dynamicPositionUpdateRate;
                        Vector3 newWorldPosition;
                        if (sharedDataProvider.GetWorldPositionForDestination(this, movementDestination, out newWorldPosition))
                        {
                            // A new target is used only if it moved at least half the agent
                            // radius. With a radius of 0.4, a 0.15 shift is ignored and a 0.2
                            // shift triggers ChangeDestination.
                            if (Vector3.Distance(newWorldPosition, movementWorldPosition) >= navMeshAgent.radius * 0.5f)
                            {
                                newWorldPosition = CorrectMovementDestination(newWorldPosition);

                                // The stored position changes only if the controller accepts the
                                // new destination, so a rejected target is compared against again
                                // next period.
                                if (navigationController.ChangeDestination(newWorldPosition))
                                    movementWorldPosition = newWorldPosition;
                            }
                        }
                        else
                        {
                            Debug.LogFormat(
                                "Failed to calculate new destination for actor {0} ('{1}'), destination: {2}. Movement failed.",
                                personInfo.id, name, movementDestination);

                            // Stopping first resets the animation to idle. The WrongDestination
                            // result then reaches the pending callback, and
                            // ReportMovementCompleteResult clears it.
                            PerformStopMovement();
                            ReportMovementCompleteResult(MovementResult.WrongDestination);
                        }
                    }
                }

                // Passes the current speed to the velocity parameter so the blend tree can pick a
                // matching gait.
                if (animator != null && blendAnimations && navigationController.enabled)
                    animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, navigationController.velocity.magnitude);
            }
        }

        void ICharacterActor.Init(ICharacterActorSharedDataProvider sharedDataProvider, int id,
            IPersonInfo personInfo, RoomConductor roomConductor,
            DisplayMode displayMode, RuntimeCharacterSetupData runtimeCharacterSetupData, CharacterActorSettings actorSettings,
            Vector3 worldPosition, Quaternion rotation)
        {
            // The queue is created first, because SetIdle and the other steps below may rely on
            // the actor being fully set up.
            jobsQueue = new JobsQueue(this, 12);

            navMeshAgent = GetComponent<NavMeshAgent>();

            // Placed before the base Init so that anything the base does with the transform sees
            // the spawn pose.
            transform.position = worldPosition;
            transform.rotation = rotation;

            this.Init(sharedDataProvider, id, roomConductor, displayMode);
            this.personInfo = personInfo;

            this.runtimeCharacterSetupData = runtimeCharacterSetupData;

            this.actorSettings = actorSettings;
            assignedCursor = null;

            // Components are looked up here and replace any serialized references to the
            // navigation controller and animation router.
            animator = GetComponent<Animator>();
            navMeshObstacle = GetComponent<NavMeshObstacle>();
            navigationController = GetComponent<NavigationController>();
            animationCompleteRouter = GetComponent<AnimationCompleteRouter>();

            bodyController = GetComponent<CharacterBodyController>();
            // CustomizeCharacter, SetAnimation and the IsAnimation wrappers all call the body
            // controller without a null check, so one is added when none is present.
            if (bodyController == null)
                bodyController = gameObject.AddComponent<CharacterBodyController>();

            if (navigationController != null)
            {
                navigationController.onNavigationUpdate += OnNavigationUpdate;
                navigationController.onNavigationComplete += OnNavigationComplete;

                // Plain assignment, not +=, so this replaces any avoidance delegate already set on
                // the controller.
                navigationController.onGetStoppedAvoidanceDelta = OnGetStoppedAvoidanceDelta;
            }

            CustomizeCharacter();

            // Create a new instance of the runtime animation controller to avoid animation sync between the same characters
            if (animator != null && animator.runtimeAnimatorController != null)
                animator.runtimeAnimatorController = Instantiate(animator.runtimeAnimatorController);

            // The agent is enabled here only for persons who are not training. For training
            // persons it is left as found; EndEquipmentExerciseJob enables it after the exercise.
            if (!personInfo.isTraining)
                navMeshAgent.enabled = true;

            // Set area mask according to a character's state
            navMeshAgent.areaMask = SelectNavMeshAgentAreaMask(personInfo.state);
            // In Unity, a lower avoidance priority value means more important. A priority of 50
            // with a delta of 10 becomes 40.
            navMeshAgent.avoidancePriority -= personInfo.stoppedAvoidanceDelta;

            // Only Idle and InQueue persons start in the idle animation; other states keep
            // whatever the animator begins with.
            if (personInfo.state == PersonState.Idle || personInfo.state == PersonState.InQueue)
                SetIdle();

            // Runs after personInfo is set, because the layer choice reads the person's state.
            UpdateVisibility();
        }

        void ICharacterActor.Move(Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete)
        {
            Vector3 worldPosition;
            // Needs an agent, a controller and a resolvable destination. Otherwise the
            // WrongDestination result goes both to any pending callback and to the new one.
            if (navMeshAgent != null && navigationController != null &&
                sharedDataProvider.GetWorldPositionForDestination(this, destination, out worldPosition))
            {
                // The raw resolved point is stored; only the copy handed to the job is snapped to
                // the NavMesh by CorrectMovementDestination.
                movementDestination = destination;
                movementWorldPosition = worldPosition;
                worldPosition = CorrectMovementDestination(worldPosition);
                dynamicPositionUpdateTimeLeft = dynamicPositionUpdateRate;

                PersonState state = personInfo.state;
                // Link mode and area mask are fixed from the state at request time. The speed is
                // looked up later, inside the job.
                var linkTraverseMode = (state == PersonState.Entering || state == PersonState.Leaving ||
                                        state == PersonState.InQueue || state == PersonState.WorkoutPending)
                    ? NavigationController.LinkTraverseMode.OffMeshLink // always traverse links immediately
                    : NavigationController.LinkTraverseMode.WallPointType; // walk on walls

                var areaMask = SelectNavMeshAgentAreaMask(state);

                jobsQueue.QueueJob(StartMovementJob(
                    worldPosition, movementSettingsInfo, linkTraverseMode, areaMask, onMovementComplete));
            }
            else
            {
                Debug.LogFormat("Failed to get world position for destination '{0}', actor: {1} ('{2}').",
                    destination, id, personInfo.name);

                ReportMovementCompleteResult(MovementResult.WrongDestination, onMovementComplete);
            }
        }

        void ICharacterActor.StopMovement()
        {
            // An exercise can only end through the exercise-end calls, so stop requests are
            // ignored while one runs and no Stopped result is sent.
            if (runningExercise)
                return;

            PerformStopMovement();
            ReportMovementCompleteResult(MovementResult.Stopped);
        }

        void ICharacterActor.TeleportTo(Vector3 worldPosition)
        {
            if (navigationController != null)
                navigationController.TeleportTo(worldPosition);
        }

        void ICharacterActor.ChangeMovementMode(MovementMode mode)
        {
            // Changes only apply while navigating. The walking clip is swapped only if the Walking
            // category is already playing, and the speed always follows the mode.
            if (navMeshAgent != null && navigationController != null && navigationController.enabled)
            {
                if (animator != null && IsAnimation("Walking"))
                {
                    var animation = (int)GetWalkingAnimation(mode, blendAnimations);
                    SetAnimation("Walking", animation, 1f);
                }

                var speed = GetMovementSpeed(mode);
                navigationController.SetSpeed(speed);
            }
        }

        public override void Destroy()
        {
            // Returns the cursor and destroys the portrait before personInfo is set to null and
            // the base tears down the actor.
            HideSelectionCursor();

            if (portrait != null)
            {
                Destroy(portrait);
                portrait = null;
            }

            personInfo = null;

            if (navigationController != null)
            {
                // Unsubscribes the two event handlers. The avoidance delegate set by assignment is
                // left on the controller, but OnGetStoppedAvoidanceDelta returns 0 once personInfo
                // is null.
                navigationController.onNavigationUpdate -= OnNavigationUpdate;
                navigationController.onNavigationComplete -= OnNavigationComplete;
            }

            base.Destroy();
        }

        public override void SetSelection(bool selected)
        {
            if (selected)
            {
                // The cursor, scale ping and camera turn happen only in Idle, ExerciseComplete or
                // Refused. The selection sound plays on every selection.
                bool canShowSelectionCursor = personInfo.state == PersonState.Idle ||
                    personInfo.state == PersonState.ExerciseComplete ||
                    personInfo.state == PersonState.Refused;

                if (canShowSelectionCursor)
                {
                    ShowSelectionCursor();
                    SelectionPingScale();

                    if (personInfo.isPlayerControllable)
                        RotateTowardsCamera();
                }
                Sound.instance.VisitorSelect();
            }
            else
            {
                HideSelectionCursor();
            }
            // The overhead icon is brought to the front while selected and returned when
            // deselected.
            if (currentOverheadUIIcon != null)
                currentOverheadUIIcon.FrontIcon = selected;
        }

        public override void SetDisplayMode(DisplayMode displayMode)
        {
            base.SetDisplayMode(displayMode);
            UpdateVisibility();
        }

        public void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete)
        {
            if (rotateTowardsCamera)
            {
                // With a positive rotateToCameraSpeed and a nonzero angle, DoLookAt queues a
                // LookAtJob ahead of the emote job below; with a zero speed it snaps the rotation
                // at once.
                DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed, null);
            }

            jobsQueue.QueueJob(PlayEmoteAnimationJob(animationId, loopCount, onComplete));
        }

        public void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete)
        {
            // onComplete runs immediately if no turn is needed, or after the queued LookAtJob if
            // one is.
            DoLookAt(worldLookAtPosition, actorSettings.interactionRotationSpeed, onComplete);
        }

        void ICharacterActor.QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider,
            int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            // Exercises flagged EndsInOffline get no animation job. Only the flag is raised, so
            // movement and emotes are blocked until QueueEquipmentExerciseEnd clears it.
            if ((flags & ExerciseFlags.EndsInOffline) == 0)
            {
                jobsQueue.QueueJob(StartEquipmentExerciseJob(
                    equipmentInteractionProvider, equipmentId, exerciseTier, exerciseAnimation, duration, flags, speed));
            }
            else
            {
                runningExercise = true;
            }
        }

        void ICharacterActor.QueueSwitchEquipmentExercise(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed)
        {
            jobsQueue.QueueJob(SwitchEquipmentExerciseJob(equipmentInteractionProvider, exerciseTier, exerciseAnimation, speed));
        }

        void ICharacterActor.QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, ExerciseFlags flags)
        {
            if ((flags & ExerciseFlags.EndsInOffline) == 0)
            {
                jobsQueue.QueueJob(EndEquipmentExerciseJob(equipmentInteractionProvider, equipmentId, flags));
            }
            else
            {
                // Offline end: no leave animation. The character is placed straight at a
                // randomized leaving point snapped by CorrectMovementDestination and takes that
                // point's rotation.
                var equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
                if (equipment != null)
                {
                    var leavingNavigationPoint = equipment.GetLeavingPoint(transform.position, NavigationAreaMask);
                    transform.position = CorrectMovementDestination(RandomizePositionInCircle(leavingNavigationPoint.position));
                    transform.rotation = leavingNavigationPoint.rotation;
                }

                runningExercise = false;
            }
        }

        /// <summary>
        /// Gets portrait object, for ui purposes ...
        /// </summary>
        public virtual CharacterPortrait GetPortrait()
        {
            // Created once and cached. CustomizeCharacter also re-customizes this portrait's body
            // controller whenever the appearance changes.
            if (portrait == null)
                portrait = runtimeCharacterSetupData.CreatePortrait(transform, personInfo.appearance, actorSettings.portraitMaterialPolicyName);

            return portrait;
        }

        public void SpeedUpExercise(float speed)
        {
            // The getter always returns 1, so the ExerciseSpeed parameter ramps from 1 to the
            // target over one second whatever its current value is. A speed of 2 moves it from 1
            // up to 2.
            DOTween.To(() => 1f, value => animator.SetFloat("ExerciseSpeed", value), speed, 1.0f);
        }

        void ICharacterActor.UpdateCharacterType(IPersonInfo personInfo)
        {
            this.personInfo = personInfo;
            // The new appearance is applied to the body and to the portrait, if one exists.
            CustomizeCharacter();
        }

        void ICharacterActor.UpdateAppearance()
        {
            CustomizeCharacter();
        }

        void ICharacterActor.TransferToRoom(RoomConductor roomConductor)
        {
            // Reparenting keeps the world position (the true argument), then the position event
            // reports coordinates relative to the new room. Passing the current conductor does
            // nothing.
            if (this.roomConductor != roomConductor)
            {
                this.roomConductor = roomConductor;
                transform.SetParent(roomConductor.roomObject.transform, true);
                NotifyPositionUpdate();
            }
        }

        #endregion

        #region Methods

        private static AnimationWalking GetWalkingAnimation(MovementMode mode, bool blendAnimations)
        {
            // With blending, one Default clip is used and the velocity parameter sets the gait.
            // Otherwise Walk, Run and Sprint map to their clips, and any other mode falls back to
            // Default.
            if (blendAnimations)
                return AnimationWalking.Default;

            switch (mode)
            {
                case MovementMode.Walk: return AnimationWalking.Walk;
                case MovementMode.Run: return AnimationWalking.Jog;
                case MovementMode.Sprint: return AnimationWalking.Sprint;
                default: return AnimationWalking.Default;
            }
        }

        private void CustomizeCharacter()
        {
            // The body controller and the portrait's body controller are customized from the same
            // setup data and appearance.
            bodyController.Customize(runtimeCharacterSetupData, personInfo.appearance);
            if (portrait != null)
                portrait.bodyController.Customize(runtimeCharacterSetupData, personInfo.appearance);
        }

        private void UpdateVisibility()
        {
            // InQueue, Entering and Leaving persons always keep their original layer. Otherwise
            // the Hidden display mode uses the layer named "Hidden", and any other mode restores
            // the original layer.
            var showLayer = (personInfo != null &&
                             (personInfo.state == PersonState.InQueue ||
                              personInfo.state == PersonState.Entering ||
                              personInfo.state == PersonState.Leaving))
                            ? originalLayer : (displayMode == DisplayMode.Hidden
                                               ? LayerMask.NameToLayer("Hidden")
                                               : originalLayer);

            gameObject.layer = showLayer;

            // Only direct children are iterated, and each is set recursively, so the portrait's
            // whole subtree is skipped when it exists.
            foreach (Transform child in transform)
            {
                // don't reset layer to the body if portrait exists
                if (portrait == null || child != portrait.transform)
                    child.SetLayerRecursive(showLayer);
            }
        }

        private void SetAnimation(string categoryName, int animationIdx, float speed)
        {
            // Only a warning: the non-walking animation is still applied even while the agent has
            // a path.
            if (navMeshAgent != null && navMeshAgent.enabled && navMeshAgent.hasPath && categoryName != "Walking")
                Debug.LogWarningFormat("NavMeshAgent is active when you're trying to set animation! " +
                    "Actor: {0} ({1}), GO: '{2}', Category: '{3}', AnimationIdx: {4}.",
                    id, personInfo.name, name, categoryName, animationIdx);

            bodyController.SetAnimation(categoryName, animationIdx, speed);
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to these logging helpers are dropped unless
        /// UNITY_EDITOR is defined; their bodies are empty either way.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private void DebugLogLocal(string label)
        {
        }

        [Conditional("UNITY_EDITOR")]
        private void DebugLogLocal(string label, string format, params object[] args)
        {
        }

        [Conditional("UNITY_EDITOR")]
        private void DebugLogWarningLocal(string label, string format, params object[] args)
        {
        }

        [Conditional("UNITY_EDITOR")]
        private void DebugLogErrorLocal(string label)
        {
        }

        [Conditional("UNITY_EDITOR")]
        private void DebugLogErrorLocal(string label, string format, params object[] args)
        {
        }

        /// <summary>
        /// These wrappers pass the animation queries straight to the body controller, which Init
        /// guarantees exists.
        /// </summary>
        private bool IsAnimation(string categoryName)
        {
            return bodyController.IsAnimation(categoryName);
        }

        private bool IsAnimation(string categoryName, int animationIdx)
        {
            return bodyController.IsAnimation(categoryName, animationIdx);
        }

        private bool IsAnimation(int categoryIdx, int animationIdx)
        {
            return bodyController.IsAnimation(categoryIdx, animationIdx);
        }

        private int GetAnimation()
        {
            return bodyController.GetAnimation();
        }

        private int GetAnimation(out int animationIdx)
        {
            return bodyController.GetAnimation(out animationIdx);
        }

        private bool IsOneOfAnimationCategories(params string[] categories)
        {
            return bodyController.IsOneOfAnimationCategories(categories);
        }

        private void SetIdle()
        {
            // The person's extended-idle flag chooses between the IdleComplete and IdlePassive
            // categories.
            bool extendedIdle = personInfo.useExtendedIdleAnimation;

            SetAnimation(extendedIdle ? "IdleComplete" : "IdlePassive",
                -1,
                1f);
        }
        #endregion

        #region animation callbacks
        private void ReportMovementCompleteResult(MovementResult result, [CanBeNull] Action<int, MovementResult> newOnMovementComplete = null)
        {
            // The field is cleared before the call, so a re-entrant report made from inside the
            // callback cannot call the same callback twice.
            var func = onMovementComplete;
            onMovementComplete = null;

            func?.Invoke(id, result);

            // The caller's new callback is called once and never stored. StartMovementJob stores
            // one itself only when navigation has started.
            newOnMovementComplete?.Invoke(id, result);
        }

        private IEnumerator LookAtJob(float time, Vector3 eulerAngles, Action onComplete)
        {
            yield return null; // Workaround to get currentAnimatorStateId correct in event handler

            // If an exercise is running, the job ends without calling onComplete.
            if (runningExercise)
                yield break;

            // The turn is tweened only while not navigating and while an idle or social category
            // plays; otherwise the job skips the turn and still calls onComplete.
            if (navigationController == null || !navigationController.enabled)
            {
                var animCategories = new[] {"IdlePassive", "IdleComplete", "Social"};
                if (IsOneOfAnimationCategories(animCategories))
                {
                    var rotateTo = LeanTween.rotate(gameObject, eulerAngles, time);
                    var rotateToId = rotateTo.id;
                    // Any exception from the tween lookup ends the wait, so a lost tween cannot
                    // hold the queue open.
                    yield return new WaitUntil(() =>
                    {
                        try
                        {
                            return !LeanTween.isTweening(rotateToId);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        return true;
                    });
                }
            }

            onComplete?.Invoke();
        }

        private IEnumerator StartEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId,
            int exerciseTier, int exerciseAnimation, TimeSpan duration, ExerciseFlags flags, float speed)
        {
            yield return null;

            if (runningExercise)
                yield break;

            // The agent is disabled before the tweens place the character on the equipment, so it
            // cannot pull the character back onto the NavMesh.
            if (navMeshAgent != null)
                navMeshAgent.enabled = false;

            var equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipment == null)
                yield break;

            // The cached last closest approach point is preferred; otherwise the closest point for
            // this tier and area mask is computed.
            var navigationPoint = equipment.GetLastClosestApproachingPoint()
                ?? equipment.GetClosestApproachingPoint(transform.position, NavigationAreaMask, exerciseTier);

            equipment = null;

            // A positive approach transition time interpolates into place; zero or less snaps the
            // position and rotation instead.
            if (runtimeCharacterSetupData.csd.exerciseApproachTransitionTime > 0f)
            {
                yield return navigationPoint.InterpolateTo(gameObject,
                    runtimeCharacterSetupData.csd.exerciseApproachTransitionTime,
                    runtimeCharacterSetupData.csd.exerciseApproachTransitionTime);
            }
            else
            {
                transform.position = navigationPoint.position;
                transform.rotation = navigationPoint.rotation;
            }

            // The equipment is fetched again after the approach, because it may have been removed
            // while the interpolation yielded.
            equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            if (equipment == null)
                yield break;

            var usageNavigationPoint = equipment.StartUsingEquipment(transform, exerciseTier);

            if (shadowRenderer != null)
                shadowRenderer.gameObject.SetActive(false);

            SetAnimation("Equipment", exerciseAnimation, speed);

            // From here the actor's events are redirected to the equipment object, until an
            // exercise end sets the target back to null.
            eventRedirectionTarget = equipment.gameObject;

            equipment = null;

            yield return usageNavigationPoint.InterpolateTo(gameObject);

            // The obstacle is enabled only after the final placement, so other agents avoid the
            // character while it uses the equipment.
            if (navMeshObstacle != null)
                navMeshObstacle.enabled = true;

            // The flag is set last; if the equipment vanishes at either check above, the job ends
            // with the flag still false.
            runningExercise = true;
        }

        private IEnumerator SwitchEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider,
            int exerciseTier, int exerciseAnimation, float speed)
        {
            yield return null;

            // Switching applies only to an exercise already running, and it uses the person's
            // workoutEquipmentId rather than an id argument.
            if (!runningExercise)
                yield break;

            var equipment = equipmentInteractionProvider.GetEquipmentActor(personInfo.workoutEquipmentId);
            if (equipment == null)
                yield break;

            var usageNavigationPoint = equipment.StartUsingEquipment(transform, exerciseTier);

            SetAnimation("Equipment", exerciseAnimation, speed);

            equipment = null;

            yield return usageNavigationPoint.InterpolateTo(gameObject);
        }

        private IEnumerator EndEquipmentExerciseJob(IEquipmentInteractionProvider equipmentInteractionProvider, int equipmentId, ExerciseFlags flags)
        {
            yield return null;

            var equipment = equipmentInteractionProvider.GetEquipmentActor(equipmentId);
            // If the equipment is gone, a running exercise is undone in place: shadow on, obstacle
            // off, events restored, idle, agent on. No leaving point is used.
            if (equipment == null)
            {
                if (runningExercise)
                {
                    if (shadowRenderer != null)
                        shadowRenderer.gameObject.SetActive(true);
                    if (navMeshObstacle != null)
                        navMeshObstacle.enabled = false;
                    eventRedirectionTarget = null;
                    SetIdle();
                    if (navMeshAgent != null)
                        navMeshAgent.enabled = true;
                    runningExercise = false;
                }
                yield break;
            }

            if (!runningExercise)
                yield break;

            if (shadowRenderer != null)
                shadowRenderer.gameObject.SetActive(true);

            if (navMeshObstacle != null)
                navMeshObstacle.enabled = false;

            eventRedirectionTarget = null;

            // The leaving point is read before StopUsingEquipment releases the equipment.
            var leavingNavigationPoint = equipment.GetLeavingPoint(transform.position, NavigationAreaMask);

            SetIdle();

            equipment.StopUsingEquipment();

            // Offset randomly within twice the agent radius, so characters leaving the same
            // machine do not land on one spot.
            leavingNavigationPoint.position = CorrectMovementDestination(RandomizePositionInCircle(leavingNavigationPoint.position));

            yield return leavingNavigationPoint.InterpolateTo(gameObject);

            // Waits for layer 0 of the animator to finish its transition to idle before the agent
            // is enabled again.
            if (animator.IsInTransition(0))
                yield return new WaitUntil(() => !animator.IsInTransition(0));

            if (navMeshAgent != null)
                navMeshAgent.enabled = true;

            runningExercise = false;
        }

        private IEnumerator StartMovementJob(Vector3 targetWorldPos, IMovementSettingsInfo movementSettingsInfo,
            NavigationController.LinkTraverseMode linkTraverseMode, int areaMask, Action<int, MovementResult> onMovementComplete)
        {
            yield return null;

            if (runningExercise)
                yield break;

            var dirVec = targetWorldPos - transform.position;
            var dist = dirVec.magnitude;

            // Paths longer than the stopping distance (at least Epsilon) use navigation. With a
            // stopping distance of 0.5, a target 2 away navigates and one 0.3 away takes the short
            // branch.
            if (dist > Math.Max(navMeshAgent.stoppingDistance, Mathf.Epsilon))
            {
                var speed = GetMovementSpeed(movementSettingsInfo.mode);
                var result = navigationController.StartNavigation(targetWorldPos, speed, linkTraverseMode, movementSettingsInfo.priorityDelta, areaMask);
                if (result == NavigationController.NavigationResult.Success)
                {
                    // -1 means no start-up rotation tween was started.
                    int rotateTweenId = -1;

                    // rotation turned off for only one frame, to let NavMeshAgent set proper rotation (try to avoid jitters when we're stuck in some bad position)
                    if (navigationController.enabled && navMeshAgent.pathPending)
                    {
                        yield return new WaitWhile(() => navigationController.enabled && navMeshAgent.pathPending);
                    }

                    bool failed = false;
                    if (navigationController.enabled)
                    {
                        if (actorSettings.moveStartRotationSpeed > 0f)
                        {
                            Vector3 newRotationDir = (navMeshAgent.steeringTarget - transform.position).normalized;
                            newRotationDir.y = 0f;
                            if (newRotationDir != Vector3.zero)
                            {
                                var newRotation = Quaternion.LookRotation(newRotationDir);
                                var angleToRotate = Quaternion.Angle(newRotation, transform.rotation);
                                if (angleToRotate > 0f)
                                {
                                    // Agent rotation stays off while the tween turns the character
                                    // toward the first steering point; the flag is set back on
                                    // after the tween.
                                    navMeshAgent.updateRotation = false;

                                    // The time is the angle divided by the speed: turning 90
                                    // degrees at 180 degrees per second takes 0.5 seconds.
                                    float rotationTime = 1f / actorSettings.moveStartRotationSpeed * angleToRotate;
                                    rotateTweenId = LeanTween.rotate(gameObject, newRotation.eulerAngles, rotationTime).id;
                                }
                            }
                        }

                        // The blend choice is kept for Update and ChangeMovementMode, and cleared
                        // again on stop or completion.
                        blendAnimations = movementSettingsInfo.blendAnimations;
                        if (animator != null)
                        {
                            var animation = (int)GetWalkingAnimation(movementSettingsInfo.mode, movementSettingsInfo.blendAnimations);
                            SetAnimation("Walking", animation, 1f);
                        }
                    }
                    else
                    {
                        failed = true;
                    }

                    // check if it's still valid
                    if (rotateTweenId >= 0)
                    {
                        // Navigation may end during the turn; the tween is then cancelled instead
                        // of waited on.
                        if (navigationController.enabled)
                            yield return new WaitWhile(() => LeanTween.isTweening(rotateTweenId));
                        else
                            LeanTween.cancel(rotateTweenId);
                    }

                    navMeshAgent.updateRotation = true;
                    if (!navigationController.enabled)
                    {
                        failed = true;
                    }

                    if (failed)
                    {
                        PerformStopMovement();

                        ReportMovementCompleteResult(MovementResult.Failed, onMovementComplete);
                    }
                    else
                    {
                        // Any earlier request learns its destination was replaced; the new
                        // callback is stored and later gets its final result from
                        // OnNavigationComplete.
                        ReportMovementCompleteResult(MovementResult.UpdatedDestination);
                        this.onMovementComplete += onMovementComplete;
                    }
                }
                else if (result == NavigationController.NavigationResult.Failure)
                {
                    // Failure and NoNavMesh are reported to both the pending callback and the new
                    // one, after the character returns to idle.
                    PerformStopMovement();
                    ReportMovementCompleteResult(MovementResult.Failed, onMovementComplete);
                }
                else if (result == NavigationController.NavigationResult.NoNavMesh)
                {
                    PerformStopMovement();
                    ReportMovementCompleteResult(MovementResult.NoNavMesh, onMovementComplete);
                }
            }
            else
            {
                // quick interpolation for short distances
                if (runtimeCharacterSetupData.csd.quickInterpolationDistance > Mathf.Epsilon && dist > runtimeCharacterSetupData.csd.quickInterpolationDistance)
                {
                    var navigationPoint = new NavigationPoint(targetWorldPos, transform.rotation, runtimeCharacterSetupData.csd.quickInterpolationTime, runtimeCharacterSetupData.csd.quickInterpolationTime);
                    yield return navigationPoint.InterpolateTo(gameObject);
                }

                PerformStopMovement();
                // Short moves report Complete straight away, with no navigation.
                ReportMovementCompleteResult(MovementResult.Complete, onMovementComplete);
            }
        }

        private IEnumerator PlayEmoteAnimationJob(AnimationSocial animationId, int loopCount, Action onComplete)
        {
            yield return null;

            // Every path through this job calls onComplete exactly once, including this early exit
            // for a running exercise.
            if (runningExercise)
            {
                onComplete?.Invoke();
                yield break;
            }

            if (animator != null)
            {
                // the emote is played only while the character isn't navigating
                if (navigationController == null || !navigationController.enabled)
                {
                    var animations = new[] {"IdlePassive", "IdleComplete", "Social"};
                    if (IsOneOfAnimationCategories(animations))
                    {
                        SetAnimation("Social", (int)animationId, 1f);
                        // Waits for the blend into the social clip to end, so the category checks
                        // below see the new state.
                        yield return new WaitUntil(() => (!animator.IsInTransition(0)));

                        // A negative loopCount skips the wait for loops, and onComplete runs right
                        // after the transition.
                        if (animationCompleteRouter != null && loopCount >= 0 && (navigationController == null || !navigationController.enabled))
                        {
                            if (IsAnimation("Social"))
                            {
                                bool finished = false;
                                var tmpAction = new UnityAction<int>(currentLoop =>
                                {
                                    // loopCount 0 finishes on the first completion event;
                                    // loopCount 3 finishes on the event whose loop count reaches
                                    // 3.
                                    if (loopCount == 0 || currentLoop >= loopCount)
                                        finished = true;
                                });

                                animationCompleteRouter.animationCompleteEvent.AddListener(tmpAction);
                                yield return new WaitUntil(() =>
                                {
                                    // The wait also ends when navigation starts or the Social
                                    // category is left, so an interrupted emote cannot block the
                                    // queue.
                                    if (!finished && (navigationController == null || !navigationController.enabled))
                                        return (!IsAnimation("Social"));

                                    return true;
                                });
                                // The temporary listener is removed before returning to idle so it
                                // cannot fire for later social animations.
                                animationCompleteRouter.animationCompleteEvent.RemoveListener(tmpAction);

                                SetIdle();
                                yield return new WaitUntil(() => (!animator.IsInTransition(0)));

                                onComplete?.Invoke();

                                yield break;
                            }
                        }

                        onComplete?.Invoke();
                        yield break;
                    }
                }
            }

            onComplete?.Invoke();
        }

        private int OnGetStoppedAvoidanceDelta()
        {
            // Given to the navigation controller in Init; it returns 0 once Destroy has cleared
            // personInfo.
            return personInfo == null ? 0 : personInfo.stoppedAvoidanceDelta;
        }

        private void OnNavigationUpdate()
        {
            NotifyPositionUpdate();
        }

        private void OnNavigationComplete(NavigationController.NavigationResult result)
        {
            if (animator != null)
            {
                // Setting velocity to zero stops a blend tree from holding a walking pose after
                // arrival.
                if (blendAnimations)
                    animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);

                blendAnimations = false;

                SetIdle();
            }

            NotifyPositionUpdate();

            // Each navigation result maps to a movement result for the pending callback; other
            // values are not reported.
            switch (result)
            {
                case NavigationController.NavigationResult.Success:
                    ReportMovementCompleteResult(MovementResult.Complete);
                    break;

                case NavigationController.NavigationResult.Failure:
                    ReportMovementCompleteResult(MovementResult.Failed);
                    break;

                case NavigationController.NavigationResult.Stuck:
                    ReportMovementCompleteResult(MovementResult.Stuck);
                    break;

                case NavigationController.NavigationResult.NoNavMesh:
                    ReportMovementCompleteResult(MovementResult.NoNavMesh);
                    break;
            }
        }
        #endregion

        #region Utility Methods
        private void RotateTowardsCamera()
        {
            DoLookAt(Camera.main.transform.position, actorSettings.rotateToCameraSpeed);
        }

        private void SelectionPingScale()
        {
            // Runs only when both a scale and a time are set; the tween scales to the ping scale
            // and back once.
            if (actorSettings.selectionPingScale.magnitude > 0f && actorSettings.selectionPingTime > 0f)
                LeanTween.scale(gameObject, actorSettings.selectionPingScale, actorSettings.selectionPingTime).setLoopPingPong(1);
        }

        private void ShowSelectionCursor()
        {
            // Only one cursor is held. It is taken from the provider and parented keeping its
            // local transform, because of the false argument.
            if (assignedCursor == null)
            {
                var cursor = sharedDataProvider.GetCursorObject(cursorType);
                if (cursor != null)
                {
                    cursor.transform.SetParent(transform, false);
                    cursor.SetActive(true);
                    assignedCursor = cursor;
                }
            }
        }

        private int SelectNavMeshAgentAreaMask(PersonState state)
        {
            // Entering, Leaving, InQueue and WorkoutPending use the transfer mask; Move uses this
            // same set of states to traverse off-mesh links immediately.
            return (state == PersonState.InQueue ||
                state == PersonState.Entering ||
                state == PersonState.Leaving ||
                state == PersonState.WorkoutPending)
                    ? runtimeCharacterSetupData.transferAreaMask
                    : runtimeCharacterSetupData.normalWalkAreaMask;
        }

        private void HideSelectionCursor()
        {
            if (assignedCursor != null)
            {
                // If the cursor has a RememberParent component, its ResetParent is called before
                // the cursor is deactivated.
                var rememberParent = assignedCursor.GetComponent<RememberParent>();
                if (rememberParent != null)
                    rememberParent.ResetParent();
                assignedCursor.SetActive(false);
                assignedCursor = null;
            }
        }

        private void DoLookAt(Vector3 worldLookAtPosition, float rotationSpeed, Action onComplete = null)
        {
            Vector3 dirVec = worldLookAtPosition - transform.position;
            // Pitch is dropped, so the character only turns around the vertical axis; a target
            // straight above or below gives a zero vector and no turn.
            dirVec.y = 0f;
            if (dirVec != Vector3.zero)
            {
                dirVec.Normalize();

                var rotateDest = Quaternion.LookRotation(dirVec);

                if (rotationSpeed > 0f)
                {
                    var angleToRotate = Quaternion.Angle(rotateDest, transform.rotation);
                    if (angleToRotate > 0f)
                    {
                        // The duration is the angle divided by the speed: 120 degrees at 240
                        // degrees per second gives a 0.5 second LookAtJob, which then owns
                        // onComplete.
                        var time = 1f / rotationSpeed * angleToRotate;
                        jobsQueue.QueueJob(LookAtJob(time, rotateDest.eulerAngles, onComplete));
                        return;
                    }
                }
                else
                {
                    // A speed of zero or less snaps the rotation immediately.
                    transform.rotation = rotateDest;
                }
            }

            // Reached when no turn is needed or a snap was done, so onComplete runs synchronously.
            onComplete?.Invoke();
        }

        private void PerformStopMovement()
        {
            // The controller is stopped, and the position reported, only if it is actually
            // navigating.
            if (navMeshAgent != null && navigationController != null && navigationController.enabled)
            {
                navigationController.StopMovement();
                NotifyPositionUpdate();
            }

            if (animator != null)
            {
                // The animator is always reset to idle, even if no navigation was running.
                if (blendAnimations)
                    animator.SetFloat(actorSettings.velocityAnimatorParameterHashId, 0f);

                blendAnimations = false;

                SetIdle();
            }
        }

        private void NotifyPositionUpdate()
        {
            // Room coordinates are computed only when someone is subscribed to the event.
            if (onCharacterActorPositionUpdated != null)
            {
                var roomCoords = roomConductor.coordsMapper.ConvertPositionToRoomCoordinatesRounded(transform.localPosition);
                var rotation = transform.localRotation.eulerAngles.y;

                onCharacterActorPositionUpdated.Invoke(id, roomCoords, rotation);
            }
        }

        private float GetMovementSpeed(MovementMode mode)
        {
            // The mode value is clamped into the speeds array. With three speeds, a mode value of
            // 5 uses index 2, and a negative value uses index 0.
            var speedIdx = System.Math.Min(actorSettings.movementSpeeds.Length - 1, System.Math.Max(0, (int)mode));
            return actorSettings.movementSpeeds[speedIdx];
        }

        private Vector3 CorrectMovementDestination(Vector3 newWorldPosition, float maxDistance = 0f)
        {
            // Snapping applies only when the destination's absolute DistanceMultiplier exceeds the
            // agent radius. Otherwise the point is returned unchanged.
            if (movementDestination != null && Math.Abs(movementDestination.DistanceMultiplier) > navMeshAgent.radius)
            {
                NavMeshHit hit;
                // The sample radius is at most ten agent radii. With radius 0.5 and a target 3
                // away, it is min(5, 3) = 3. If sampling fails, the unsnapped point is kept.
                if (navigationController.SamplePosition(newWorldPosition,
                    Math.Min(navMeshAgent.radius * 10, (maxDistance > 0) ? maxDistance : Vector3.Distance(transform.position, newWorldPosition)),
                    out hit))
                {
                    newWorldPosition = hit.position;
                }
            }
            return newWorldPosition;
        }

        private Vector3 RandomizePositionInCircle(Vector3 pos)
        {
            // The offset lies in the horizontal plane only, within twice the agent radius; a 0.4
            // radius gives an offset of up to 0.8, and Y stays unchanged.
            var randomPoint = UnityEngine.Random.insideUnitCircle * navMeshAgent.radius * 2;
            return new Vector3(pos.x + randomPoint.x, pos.y, pos.z + randomPoint.y);
        }

        #endregion
    }
}
