using Newtonsoft.Json;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Analytics;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Rooms.Events;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Statistics
{
	/// <summary>
	/// Holds statistics handling for person actions; its constructor and Destroy are empty. Its
	/// handler filters finished exercises, passing on only visitors whose exercise was started by
	/// the player, automatically, by debug autoplay, or by a trainer without the EndsInOffline
	/// flag, and it logs an error when equipment or exercise is null.
	/// </summary>
	public class StatisticsLogic
    {
        #region Lifecycle
        public StatisticsLogic()
        {
        }

        public void Destroy()
        {
        }
        #endregion

        #region PersonActions
        private void OnCharacterFinishingExerciseEvent(Person person, Equipment equipment,
			Data.Exercise exercise, Data.Person.ExerciseInitiator initiator, ExerciseFlags flags)
		{
			// Non-visitor persons skip every check.
			if(person is PersonVisitor)
			{
				switch (initiator) {
				case Data.Person.ExerciseInitiator.Player:
				case Data.Person.ExerciseInitiator.Auto:
				case Data.Person.ExerciseInitiator.DebugAutoPlay:
					break;
				case Data.Person.ExerciseInitiator.Trainer:
					// A bitwise test of the EndsInOffline flag, so trainer exercises that end
					// while offline are dropped.
					if ((flags & ExerciseFlags.EndsInOffline) != 0)
						return;
					break;
				default:
					// Any initiator not listed above returns here.
					return;
				}
				if(equipment == null || exercise == null)
				{
					Debug.LogErrorFormat("Statistics:OnPersonEndExercise : {0} {1}", 
						equipment == null ? "equipment is NULL" : "",
						exercise == null ? "exercise is NULL" : "");
					return;
				}
			}
		}

        #endregion
    }
}
