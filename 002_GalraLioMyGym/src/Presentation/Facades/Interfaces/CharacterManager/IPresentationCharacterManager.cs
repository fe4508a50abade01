using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.Actors.Settings;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager
{
    /// <summary>
    /// The character presenter as the person logic sees it: it creates, moves, animates and
    /// destroys the character actors on the logic's requests.
    /// </summary>
    public interface IPresentationCharacterManager : IPresenter<ILogicPersonManager, IPresentationCharacterManager>
    {
        ICharacterActor CreateCharacterRequest(Person person, Destination spawnDestination);
        void DestroyCharacterRequest(int id);
        void TransferCharacterRequest(int id, RoomType newRoomName);
        void MoveCharacterRequest(int id, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete);
        void StopCharacterRequest(int id);
        void TeleportCharacterRequest(int id, Destination destination);
        void ChangeCharacterMovementModeRequest(int id, MovementMode mode);
        void StartExerciseRequest(int id, int equipmentId, int exerciseTier, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);
        void SwitchExerciseRequest(int id, int exerciseTier, int exerciseAnimation, float speed);
        void EndExerciseRequest(int id, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
        void PlayEmoteAnimationRequest(int id, AnimationSocial animationId, int loopCount, bool rotateTowardsCamera, Action onComplete);
        void PersonLookAtRequest(int id, Destination lookAtDestination, Action onComplete);
        ICharacterActor GetCharacterActorBy(int id);
    }
}
