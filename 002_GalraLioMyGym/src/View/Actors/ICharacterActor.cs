/*
 * Declares the character actor that the presenter drives. The actor is set up once with its room,
 * display mode, setup data and starting pose. It then takes moves, teleports and room transfers,
 * plus queued emotes, look-ats and equipment exercises. Position changes go out through an event
 * that reports the id, room coordinates and heading.
 */
using System;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Actors.Settings;
using GalraLio.MyGym.View.Actors.Setup;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Reports where a character stands in room coordinates and which way it faces (degrees).
    /// </summary>
    public delegate void CharacterActorPositionUpdated(int id, RoomCoordinates position, float heading);

    /// <summary>
    /// The on-screen character of a person, as the character presenter drives it: it walks,
    /// exercises and emotes in the order requested.
    /// </summary>
    public interface ICharacterActor : IActor<int>, IPersonView
    {
        IPersonInfo personInfo { get; }

        event CharacterActorPositionUpdated onCharacterActorPositionUpdated;

        /// <summary>
        /// Init takes both a world position and a rotation for the starting pose, and also the
        /// RoomConductor that TransferToRoom later takes again.
        /// </summary>
        void Init(ICharacterActorSharedDataProvider sharedDataProvider, int id,
            IPersonInfo personInfo, RoomConductor roomConductor,
            DisplayMode displayMode, RuntimeCharacterSetupData runtimeCharacterSetupData, CharacterActorSettings actorSettings,
            Vector3 worldPosition, Quaternion rotation);

        /// <summary>
        /// Completion comes back through the callback with the actor's id and a MovementResult, so
        /// one handler can serve many actors.
        /// </summary>
        void Move(Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onMovementComplete);
        void StopMovement();
        void TeleportTo(Vector3 worldPosition);
        void ChangeMovementMode(MovementMode mode);
        void TransferToRoom(RoomConductor roomConductor);

        void QueuePlayEmoteAnimation(AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete = null);
        void QueueLookAt(Vector3 worldLookAtPosition, Action onComplete);
        /// <summary>
        /// The start of an exercise carries the tier, animation, initiator, duration, flags and
        /// speed. The matching end call takes the same equipment id and interaction provider
        /// together with flags.
        /// </summary>
        void QueueEquipmentExercise(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider,
            int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);
        /// <summary>
        /// Switching takes no equipment id, so it acts on the equipment whose exercise is already
        /// queued.
        /// </summary>
        void QueueSwitchEquipmentExercise(IEquipmentInteractionProvider equipmentInteractionProvider, int exerciseTier, int exerciseAnimation, float speed);
        void QueueEquipmentExerciseEnd(int equipmentId, IEquipmentInteractionProvider equipmentInteractionProvider, ExerciseFlags flags);
        /// <summary>
        /// Unlike the queued calls, this one takes only a speed and no provider or id.
        /// </summary>
        void SpeedUpExercise(float speed);

        void UpdateCharacterType(IPersonInfo personInfo);
        void UpdateAppearance();
        CharacterPortrait GetPortrait();
    }
}
