/*
 * Drives a trainer through its clients one at a time as a per-frame state machine. For the client
 * in progress, the trainer walks over and plays a conversation, then picks equipment and an
 * exercise for the client. It walks there with the client following and waits for the client to
 * arrive and start the workout. It then returns to play an encouraging support animation followed
 * by a cooldown. Walking uses TaskGoto child tasks, while the support step advances through event
 * callbacks rather than in OnUpdate. The task moves to the trainer's next client after each one,
 * completes when none remain, and cancels when the first client that found no equipment fails
 * again.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Tasks
{
    public class TaskTrainerWork : Task
    {
        /// <summary>
        /// The steps for one client, roughly in order. RotatingTowardsClientForSupport and
        /// TrainSupport are entered and left by the callbacks in SupportTrainingClient, and
        /// Finished hands over to the next client.
        /// </summary>
        private enum State
        {
            Initial,
            WalkToClient,
            Conversation,
            WalkToEquipment,
            AwaitClientNearEquipment,
            QueueTraining,
            WaitForTrainingStart,
            RotatingTowardsClientForSupport,
            TrainSupport,
            SupportCooldown,
            Finished
        }

        private State state;
        /// <summary>
        /// Looked up again at QueueTraining with TryGetValue, because the equipment may no longer
        /// be registered by then.
        /// </summary>
        private int equipmentCandidateId;
        private Exercise exerciseCandidate;
        /// <summary>
        /// Id of the client this state machine is working on; when the trainer's current client
        /// differs, progress is reset.
        /// </summary>
        private int trainingPersonId;
        /// <summary>
        /// Unlike the other fields, this survives Reset. It holds the first client for whom no
        /// equipment was found and is cleared once a workout is queued or support starts.
        /// </summary>
        private int firstFailedToTrainCandidateId;
        /// <summary>
        /// Seconds left in the current wait. Conversation, AwaitClientNearEquipment,
        /// WaitForTrainingStart and SupportCooldown share it, and each decreases it by dt.
        /// </summary>
        private float timeout;

        public TaskTrainerWork()
        {
            Reset();
            // Reset leaves the failure marker alone, so it is initialized here separately.
            firstFailedToTrainCandidateId = PersonData.InvalidId;
        }

        /// <summary>
        /// Interruption is allowed only while the trainer has no client in progress.
        /// </summary>
        protected override bool isInterruptable => GetCurrentTrainingClient() == null;

        /// <summary>
        /// Casts on every access, so the task must run on a PersonTrainer or the cast throws.
        /// </summary>
        protected PersonTrainer person => (PersonTrainer)Person;

        /// <summary>
        /// Each call first matches the in-progress client against trainingPersonId, then runs one
        /// step for the current state. Every state returns Running except the give-up case in
        /// Conversation and Finished, which breaks out. A missing or finished client reaches the
        /// next-client selection below.
        /// </summary>
        protected override UpdateResult OnUpdate(float dt)
        {
            var trainingClient = GetCurrentTrainingClient();

            if (trainingClient != null)
            {
                if (trainingPersonId == PersonData.InvalidId)
                {
                    // First update for this client: remember who it is.
                    trainingPersonId = trainingClient.id;
                }
                else if (trainingPersonId != trainingClient.id)
                {
                    // Someone new, irrelevant, reset
                    Reset();
                    // A different client took over. Progress is discarded and followers are
                    // released, and the state step is skipped so the selection below decides what
                    // runs next.
                    person.SetClientsFollow(false);
                    trainingClient = null;
                }
            }

            if (trainingClient != null)
            {
                switch (state)
                {
                    case State.Initial:
                    {
                        // A client that is already training is supported at its equipment.
                        // Otherwise the client's tasks are reset before the trainer walks to it.
                        if (trainingClient.isTraining)
                        {
                            // Already training, support him
                            WalkToTrainingClient(trainingClient);
                            state = State.WalkToClient;
                        }
                        else
                        {
                            trainingClient.ResetTasks();
                            WalkToTrainingClient(trainingClient);
                            state = State.WalkToClient;
                        }

                        return UpdateResult.Running;
                    }

                    case State.WalkToClient:
                    {
                        // Checked on every update while walking: if the client has started
                        // training, the trainer stops and switches to support.
                        if (trainingClient.isTraining)
                        {
                            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            SupportTrainingClient(trainingClient);
                        }
                        else if (RoomCoordinates.Distance(person.position, trainingClient.position)
                                        <= DataTables.instance.balanceData.Characters.Trainers.interactionCloseEnoughDistance)
                        {
                            // Begin conversation
                            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            // Close enough: both stop, face each other and play the same workout
                            // emote for a random conversation time.
                            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(trainingClient);

                            Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                                person,
                                new PersonDestination(trainingClient),
                                null);

                            Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                                trainingClient,
                                new PersonDestination(person),
                                null);

                            Core.EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
                                person,
                                AnimationSocial.ProvideWorkout,
                                -1,
                                false,
                                null);
                            Core.EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
                                trainingClient,
                                AnimationSocial.ProvideWorkout,
                                -1,
                                false,
                                null);

                            // The Epsilon floor keeps the time above zero, so the conversation
                            // lasts at least one more update; a minimum of 0 and a maximum of 3
                            // gives a time just above 0 up to 3 seconds.
                            timeout = UnityEngine.Random.Range(
                                Math.Max(UnityEngine.Mathf.Epsilon, DataTables.instance.balanceData.Characters.Trainers.prepareInteractionMinTime),
                                DataTables.instance.balanceData.Characters.Trainers.prepareInteractionMaxTime);
                            state = State.Conversation;
                        }
                        else
                        {
                            GalraLio.Debug.LogWarningFormat("Not close enough to start conversation with a client (training: {0}), skipping it.", trainingClient.isTraining);
                            // A timeout of 0 makes the next Conversation step pick equipment at
                            // once, skipping the talk.
                            timeout = 0;
                            state = State.Conversation;
                        }

                        return UpdateResult.Running;
                    }

                    case State.Conversation:
                    {
                        if (timeout <= 0)
                        {
                            // Done waiting, aks client to move towards a piece of equipment
                            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(trainingClient);

                            // The selection also fills exerciseCandidate through the out
                            // parameter.
                            var equipmentCandidate = trainingClient.SelectTrainingEquipmentCandidateAndExercise(person.EquipmentManager.Equipments.Values, out exerciseCandidate);

                            if (equipmentCandidate != null && trainingPersonId == trainingClient.id)
                            {
                                equipmentCandidateId = equipmentCandidate.id;
                                state = State.WalkToEquipment;

                                WalkEveryoneToEquipment(equipmentCandidate, trainingClient);
                            }
                            else
                            {
                                // No equipment was found. Traced with clients A and B: A fails and
                                // becomes the marker, B fails and leaves the marker as A, and A
                                // fails again so the trainer gives up with a hint and cancels. A
                                // successful queue or support in between clears the marker.
                                if (firstFailedToTrainCandidateId == trainingClient.id)
                                {
                                    // Need more space, UI hint
                                    person.FailedToTrainAnyClient();
                                    return UpdateResult.Canceled;
                                }
                                else
                                {
                                    if (firstFailedToTrainCandidateId == PersonData.InvalidId)
                                    {
                                        firstFailedToTrainCandidateId = trainingClient.id;
                                    }
                                    state = State.Finished;
                                }
                            }
                        }
                        else
                        {
                            timeout -= dt;
                        }

                        return UpdateResult.Running;
                    }

                    case State.WalkToEquipment:
                    {
                        // Runs once, on the update after the walk began: the trainer faces the
                        // client and the arrival wait starts. A canceled TaskGoto switches to
                        // Finished only while the state is still WalkToEquipment.
                        Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                            person,
                            new PersonDestination(trainingClient),
                            null);

                        timeout = DataTables.instance.balanceData.Characters.Trainers.awaitNearEquipmentTime;
                        state = State.AwaitClientNearEquipment;
                        return UpdateResult.Running;
                    }

                    case State.AwaitClientNearEquipment:
                    {
                        if (timeout <= 0)
                        {
                            state = State.QueueTraining;
                        }
                        else
                        {
                            // The wait counts down only on updates when the client has no
                            // TaskGoto, so it measures time after the client arrives. With a
                            // 1-second wait and a 5-second walk, it ends about 6 seconds after
                            // entering this state.
                            var result = trainingClient.FindTask<TaskGoto>(true);
                            if (result == null)
                            {
                                // Arrived
                                timeout -= dt;
                            }
                        }

                        return UpdateResult.Running;
                    }

                    case State.QueueTraining:
                    {
                        // Followers are released before the workout is requested.
                        person.SetClientsFollow(false);

                        // Mark us to train, ask for a client to train
                        if (person.EquipmentManager.Equipments.TryGetValue(equipmentCandidateId, out var equipmentCandidate)
                            && trainingClient.TryToUseEquipment(
                                equipmentCandidate,
                                exerciseCandidate,
                                ExerciseInitiator.Trainer,
                                exerciseCandidate.duration,
                                DataTables.instance.balanceData.Characters.Trainers.ClientMoveToEquipmentToWork))
                        {
                            // The workout is queued, so the marker is cleared, and
                            // supportBeginCooldownTime delays the walk back once the workout runs.
                            state = State.WaitForTrainingStart;
                            firstFailedToTrainCandidateId = PersonData.InvalidId;
                            timeout = DataTables.instance.balanceData.Characters.Trainers.supportBeginCooldownTime;
                        }
                        else
                        {
                            // If the equipment lookup failed, equipmentCandidate is null, so any
                            // new candidate is tried. A candidate equal to the failed one ends
                            // this client instead. This second selection overwrites
                            // exerciseCandidate.
                            var secondCandidate = trainingClient.SelectTrainingEquipmentCandidateAndExercise(person.EquipmentManager.Equipments.Values, out exerciseCandidate);
                            if (secondCandidate != null && secondCandidate != equipmentCandidate)
                            {
                                // Try again
                                equipmentCandidateId = secondCandidate.id;
                                state = State.WalkToEquipment;

                                WalkEveryoneToEquipment(secondCandidate, trainingClient);
                            }
                            else
                            {
                                state = State.Finished;
                            }
                        }

                        return UpdateResult.Running;
                    }

                    case State.WaitForTrainingStart:
                    {
                        // The countdown runs only once the client is in Workout. WorkoutPending
                        // waits without counting down, and any other state ends this client.
                        if (trainingClient.state == PersonState.Workout)
                        {
                            // We are ready to clap :D. Or just wait a bit
                            if (timeout <= 0)
                            {
                                // Back to WalkToClient, whose isTraining check then starts
                                // support.
                                WalkToTrainingClient(trainingClient);
                                state = State.WalkToClient;
                            }
                            else
                            {
                                timeout -= dt;
                            }
                        }
                        else if (trainingClient.state != PersonState.WorkoutPending)
                        {
                            // Something wrong
                            GalraLio.Debug.LogWarningFormat("Something wrong, client ({0}) is not in Workout or WorkoutPending state, skipping. State: {1}", trainingClient.id, trainingClient.state);
                            state = State.Finished;
                        }

                        return UpdateResult.Running;
                    }

                    case State.RotatingTowardsClientForSupport:
                    {
                        // Support advances through callbacks; this only ends it early when the
                        // client changed or stopped training.
                        if (trainingClient.id != trainingPersonId || !trainingClient.isTraining)
                        {
                            EndSupport(trainingClient);
                        }
                        return UpdateResult.Running;
                    }

                    case State.TrainSupport:
                    {
                        // Same early exit as during rotation, applied while the encouraging
                        // animation plays.
                        if (trainingClient.id != trainingPersonId || !trainingClient.isTraining)
                        {
                            EndSupport(trainingClient);
                        }
                        return UpdateResult.Running;
                    }

                    case State.SupportCooldown:
                    {
                        if (timeout <= 0)
                        {
                            state = State.Finished;
                        }
                        else
                        {
                            timeout -= dt;
                        }
                        return UpdateResult.Running;
                    }

                    case State.Finished:
                    {
                        // Done with this client, stop trainer from doing anything
                        Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
                        // Leaves the switch so the selection below picks the next client.
                        break;
                    }
                }
            }

            // Reached after Finished, or when no client is in progress. A new client resets
            // progress and records its id. If selection fails or the selected client is not
            // InProgress, the task completes.
            if (person.SelectNextTrainingClient())
            {
                trainingClient = GetCurrentTrainingClient();
                Reset();

                if (trainingClient != null)
                {
                    // Next!
                    trainingPersonId = trainingClient.id;
                    return UpdateResult.Running;
                }
            }

            // Everyone is trained!
            return UpdateResult.Complete;
        }

        /// <summary>
        /// Only a canceled TaskGoto during WalkToEquipment changes anything, and it ends the
        /// current client; other child results are ignored.
        /// </summary>
        protected override bool OnChildFinished(bool isCanceled, Task child)
        {
            if (state == State.WalkToEquipment && child is TaskGoto)
            {
                if (isCanceled)
                {
                    var task = child as TaskGoto;

                    // Something went wrong, reset?
                    GalraLio.Debug.LogFormat("Failed to work to equipment (maybe it was sold!), resetting! Result: {0}.", task.Result);
                    state = State.Finished;
                }
            }

            return true; // Do NOT fail this task if the child failed
        }

        /// <summary>
        /// Clears per-client progress but not firstFailedToTrainCandidateId, so the failure marker
        /// carries across clients.
        /// </summary>
        private void Reset()
        {
            state = State.Initial;
            equipmentCandidateId = EquipmentData.InvalidId;
            exerciseCandidate = null;
            trainingPersonId = PersonData.InvalidId;
        }

        /// <summary>
        /// A client counts only while its entry is InProgress; any other state is treated as having
        /// no client.
        /// </summary>
        private PersonTrainerClient GetCurrentTrainingClient()
        {
            var clientData = person.currentTrainingClient;
            if (clientData == null || clientData.state != TrainerClientType.InProgress)
            {
                return null;
            }
            return clientData.client;
        }

        /// <summary>
        /// Other clients follow with the one-time settings. The training client's follow is cleared
        /// and then set again to follow the trainer with ClientFollow. The trainer then gets a
        /// TaskGoto to the equipment.
        /// </summary>
        private void WalkEveryoneToEquipment(Estate.Equipment equipmentCandidate, PersonTrainerClient trainingPerson)
        {
            person.SetClientsFollow(true, DataTables.instance.balanceData.Characters.Trainers.ClientFollowOneTime);
            trainingPerson.Follow(PersonData.InvalidId);
            trainingPerson.Follow(person.id, DataTables.instance.balanceData.Characters.Trainers.ClientFollow);

            AddTask(person,
                new TaskGoto(new EquipmentDestination(equipmentCandidate, -1, -4f), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToEquipment));
        }

        /// <summary>
        /// The training client stops following. A client in a workout with known equipment is
        /// approached at that equipment; otherwise the trainer walks to the client.
        /// </summary>
        private void WalkToTrainingClient(PersonTrainerClient trainingPerson)
        {
            person.SetClientsFollow(true, DataTables.instance.balanceData.Characters.Trainers.ClientFollowOneTime);
            trainingPerson.Follow(PersonData.InvalidId);

            if (trainingPerson.isTraining)
            {
                // Support!
                var equipment = trainingPerson.workoutEquipment;
                if (equipment != null)
                {
                    AddTask(person,
                        new TaskGoto(new EquipmentDestination(equipment), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToClient));
                    return;
                }
            }

            AddTask(person,
                new TaskGoto(new PersonDestination(trainingPerson), DataTables.instance.balanceData.Characters.Trainers.TrainerMoveToClient));
        }

        /// <summary>
        /// The loop count comes from the support table indexed by tier. The tier is taken from
        /// exerciseCandidate, else from the client's current exercise, else it is 1. With a
        /// three-entry table, tier 2 takes entry 2, while tier 3 or a negative tier falls back to 1
        /// loop.
        /// </summary>
        private void SupportTrainingClient(PersonTrainerClient trainingPerson)
        {
            firstFailedToTrainCandidateId = PersonData.InvalidId;
            // Captured for the callbacks, which run later and act only if the state and client
            // still match, so a late look-at or animation completion after a client change does
            // nothing.
            var currentSupportingClientId = trainingPerson.id;
            var exercise = exerciseCandidate;
            var tier = exercise != null ? exercise.tier
                : (trainingPerson.workoutExercise != null ? trainingPerson.workoutExercise.tier : 1);
            var animationLoops = tier >= 0 && tier < DataTables.instance.balanceData.Characters.Trainers.supportAnimationLoops.Count
                    ? DataTables.instance.balanceData.Characters.Trainers.supportAnimationLoops[tier]
                    : 1;

            state = State.RotatingTowardsClientForSupport;

            Core.EventSystem.StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>.Send(
                person,
                new PersonDestination(trainingPerson),
                () =>
                {
                    // Facing is finished, so the encouraging animation starts, and its completion
                    // ends support.
                    if (state == State.RotatingTowardsClientForSupport && currentSupportingClientId == trainingPersonId)
                    {
                        state = State.TrainSupport;
                        
                        Core.EventSystem.StaticEvent<PlayEmoteAnimationEvent.Delegate, Person, AnimationSocial, int, bool, Action>.Send(
                            person,
                            AnimationSocial.Encouraging,
                            animationLoops,
                            false,
                            () => {
                                if (state == State.TrainSupport && currentSupportingClientId == trainingPersonId)
                                {
                                    EndSupport(trainingPerson);
                                }
                            });
                    }
                });
        }

        /// <summary>
        /// Stops the trainer and starts a random cooldown with the same Epsilon floor as the
        /// conversation; SupportCooldown then moves on to Finished.
        /// </summary>
        private void EndSupport(PersonTrainerClient trainingPerson)
        {
            // End support, support some other instead
            Core.EventSystem.StaticEvent<StopCharacterEvent.Delegate, Person>.Send(person);
            timeout = UnityEngine.Random.Range(
                Math.Max(UnityEngine.Mathf.Epsilon, DataTables.instance.balanceData.Characters.Trainers.supportCooldownMinTime),
                DataTables.instance.balanceData.Characters.Trainers.supportCooldownMaxTime);
            state = State.SupportCooldown;
        }
    }
}
