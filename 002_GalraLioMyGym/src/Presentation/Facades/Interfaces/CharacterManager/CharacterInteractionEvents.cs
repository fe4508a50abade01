using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Logic.Persons;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.CharacterManager
{
    /// <summary>
    /// Events of the character presentation (PresentationCharacterManagerBase): selection, actors
    /// made and removed, and exercises started, switched and ended.
    /// </summary>
    public delegate void OnCharacterSelected(IPersonInfo personInfo, bool focus);

    public delegate void OnCharacterDeselected(IPersonInfo personInfo);

    public delegate void OnCharacterCreated(Person person);

    public delegate void OnCharacterRemoved(int id);

    public delegate void OnStartExercise(IPersonInfo personInfo, int equipmentId, int exerciseAnimation, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);

    public delegate void OnSwitchExercise(IPersonInfo personInfo, int exerciseAnimation, float speed);

    public delegate void OnEndExercise(IPersonInfo personInfo, int equipmentId, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
}
