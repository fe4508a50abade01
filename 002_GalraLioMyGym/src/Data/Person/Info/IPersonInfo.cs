/*
 * Defines the read-only views of persons that the presentation gets. The base view covers
 * identity, state, appearance, room, current workout and skip handle. Visitors, trainer clients
 * and juicers get marker interfaces, while trainers add level, experience, clients, level-up and
 * actor access, and sportsmen add their type.
 */
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.Person.Info
{
	/// <summary>
	/// Read-only view of a person for the presentation.
	/// </summary>
	public interface IPersonInfo
	{
		int id { get; }
		string name { get; }
		PersonState state { get; }
		PersonAppearance appearance { get; }
		string roomName { get; }
		int workoutEquipmentId { get; }
		Exercise workoutExercise { get; }
		bool isTraining { get; }
		bool isPlayerControllable { get; }
		bool canBeTrainedByPlayer { get; }
		bool useExtendedIdleAnimation { get; }
		int stoppedAvoidanceDelta { get; }
		GalraLio.MyGym.Logic.Common.SkipLogic.ISkippable Skippable { get; }
	}

	/// <summary>
	/// Adds no members; since a trainer client view extends it, anything taking IPersonVisitorInfo
	/// also accepts trainer clients.
	/// </summary>
	public interface IPersonVisitorInfo : IPersonInfo { }

	public interface IPersonTrainerClientInfo : IPersonVisitorInfo { }

	public interface IPersonTrainerInfo : IPersonInfo
	{
		int level { get; }
		bool canLevelUp { get; }
		bool hasFreeSlot { get; }
		string expTxt { get; }
		float expProgress { get; }
		GalraLio.MyGym.Logic.Trainers.TrainingClientLogic[] clients { get; }
		void LevelUp();
		GalraLio.MyGym.View.Actors.ICharacterActor GetActor();
	}

	public interface IPersonJuicerInfo : IPersonInfo { }

	public interface IPersonSportsmanInfo : IPersonInfo
	{
		SportsmanType currentOrNextSportsmanType { get; }
	}
}
