/*
 * Holds the JSON-saved state of people. The PersonData base carries identity, position,
 * appearance, room and the current workout, and subclasses add juice quest, sportsman, trainer or
 * visitor data. Only JsonProperty members are saved, and each class has a protected
 * JsonConstructor for Json.NET. The public constructors start a person in the Entering state with
 * no equipment and a spawn time of now. Copy constructors pass the base fields through
 * PersonData(PersonData).
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Data.Person
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonData
	{
		/// <summary>
		/// InvalidId fills empty slots such as PersonTrainerData.clientIds; NewPersonaId is a
		/// second reserved negative id.
		/// </summary>
		public const int InvalidId = -1;
		public static readonly int NewPersonaId = -2;

		[JsonProperty] public int id;
		[JsonProperty] public string name;
		[JsonProperty] public PersonState state;
		[JsonProperty] public int level;
		[JsonProperty] public RoomCoordinates position;
		[JsonProperty] public float heading;
		[JsonProperty] public PersonAppearance appearance;
		[JsonProperty] public RoomType roomName;

		[JsonProperty] public int workoutEquipmentId;
		[JsonProperty] public Exercise workoutExercise;
		[JsonProperty] public ExerciseInitiator exerciseInitiator;
		[JsonProperty] public float exerciseTotalTime;
		[JsonProperty] public DateTime exerciseEndTime;

		[JsonProperty] public DateTime spawnTime;

		/// <summary>
		/// Each property below is a membership test over PersonState values, so a new state must be
		/// added to every group it belongs to.
		/// </summary>
		public bool isTraining =>
			state == PersonState.Workout ||
			state == PersonState.WorkoutPending;

		public bool isSelectable =>
			state == PersonState.Idle ||
			state == PersonState.Workout ||
			state == PersonState.ExerciseComplete;

		/// <summary>
		/// default(PersonState) is included, so a state left at its zero value also counts here.
		/// </summary>
		public bool isNotLeavingOrDead => 
			state == PersonState.InQueue ||
			state == default(PersonState) ||
			state == PersonState.Idle ||
			state == PersonState.WorkoutPending ||
			state == PersonState.Workout ||
			state == PersonState.ExerciseComplete;

		public bool isPlayerControllable =>
			state == PersonState.Idle ||
			state == PersonState.ExerciseComplete;


		/// <summary>
		/// Starts a new person in the Entering state with a new appearance, no workout equipment or
		/// exercise, and spawnTime set to the current UTC time. name, position and heading are left
		/// unset.
		/// </summary>
		public PersonData(
			int id,
			int level,
			RoomType roomType)
		{
			this.id = id;
			this.state = PersonState.Entering;
			this.level = level;
			this.appearance = new PersonAppearance();
			this.roomName = roomType;
			this.workoutEquipmentId = EquipmentData.InvalidId;
			this.workoutExercise = null;
			this.exerciseInitiator = ExerciseInitiator.Player;
			this.exerciseTotalTime = 0.0f;
			this.exerciseEndTime = DateTime.MinValue;
			this.spawnTime = DateTime.UtcNow;
		}

		/// <summary>
		/// exerciseInitiator is reset to Player instead of being copied; every other field is
		/// assigned from other.
		/// </summary>
		public PersonData(PersonData other)
		{
			id = other.id;
			name = other.name;
			state = other.state;
			level = other.level;
			position = other.position;
			heading = other.heading;
			appearance = other.appearance;
			roomName = other.roomName;
			workoutEquipmentId = other.workoutEquipmentId;
			workoutExercise = other.workoutExercise;
			exerciseInitiator = ExerciseInitiator.Player;
			exerciseTotalTime = other.exerciseTotalTime;
			exerciseEndTime = other.exerciseEndTime;
			spawnTime = other.spawnTime;
		}

		/// <summary>
		/// Json.NET runs this before filling fields, so these values remain only for properties
		/// absent from the saved JSON.
		/// </summary>
		[JsonConstructor]
		protected PersonData()
		{
			this.appearance = new PersonAppearance();
			this.exerciseInitiator = ExerciseInitiator.Player;
			this.exerciseEndTime = DateTime.MinValue;
		}
	}

	/// <summary>
	/// Adds juice quest data to a person; the second constructor builds a juicer from an existing
	/// PersonData.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonJuicerData : PersonData
	{
		[JsonProperty] public JuiceQuestData juiceQuestData;

		public PersonJuicerData(int id, int level, RoomType roomType, JuiceQuestData juiceQuestData)
			: base(id, level, roomType)
		{
			this.juiceQuestData = juiceQuestData;
		}

		public PersonJuicerData(PersonData other, JuiceQuestData juiceQuestData)
			: base(other)
		{
			this.juiceQuestData = juiceQuestData;
		}

		[JsonConstructor]
		protected PersonJuicerData()
		{
			
		}
	}

	/// <summary>
	/// Has no JSON attributes and does not derive from PersonData; it is a plain record of a name
	/// key and coin and buck amounts.
	/// </summary>
	public class SportsmanData
	{
		public string locNameId;
		public int coins;
		public int bucks;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PersonSportsmanData : PersonData
	{
		[JsonProperty]
		public SportsmanType sportsmanType;
        [JsonProperty]
        public int currentSportExerciseId;

		public PersonSportsmanData(int id, int level, RoomType roomType, SportsmanType sportsmanType)
			: base(id, level, roomType)
		{
			this.sportsmanType = sportsmanType;
			// Both public constructors start currentSportExerciseId at -1.
			currentSportExerciseId = -1;
        }

		public PersonSportsmanData(PersonData other, SportsmanType sportsmenType)
			: base(other)
		{
			this.sportsmanType = sportsmenType;
			currentSportExerciseId = -1;
		}

		[JsonConstructor]
		protected PersonSportsmanData()
		{
		}
	}

	/// <summary>
	/// Adds no fields; its one public constructor copies a PersonVisitorData, including its
	/// visitorQuestData.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PersonTrainerClientData : PersonVisitorData
	{
		public PersonTrainerClientData(PersonVisitorData other) : base(other) { }

		[JsonConstructor]
		protected PersonTrainerClientData()
		{ }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PersonTrainerData : PersonData
	{
		/// <summary>
		/// Sets the length of clientIds. The constructor fills every slot with InvalidId, so a new
		/// trainer holds four InvalidId entries.
		/// </summary>
		public const int maxClients = 4;

		[JsonProperty]
		public int experience;
		[JsonProperty]
		public int[] clientIds;
		[JsonProperty]
		public decimal expFract;
		[JsonProperty]
		public int manualLevel;

		public PersonTrainerData(int id, int level, RoomType roomType)
			: base(id, level, roomType)
		{
			clientIds = new int[maxClients];
			for (var i = 0; i < clientIds.Length; i++)
			{
				clientIds[i] = InvalidId;
			}
		}

		/// <summary>
		/// clientIds comes from the save here, and stays null if the JSON has none.
		/// </summary>
		[JsonConstructor]
		protected PersonTrainerData()
		{ }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PersonVisitorData : PersonData
	{
		[JsonProperty] public VisitorQuestData visitorQuestData;

		public PersonVisitorData(
			int id, 
			int level, 
			RoomType roomType, 
			VisitorQuestData visitorQuestData)
			: base(id, level, roomType)
		{
			this.visitorQuestData = visitorQuestData;
		}

		/// <summary>
		/// Because this constructor is protected, only subclasses such as PersonTrainerClientData
		/// can copy a visitor through it.
		/// </summary>
		protected PersonVisitorData(PersonVisitorData other)
			: base(other)
		{
			visitorQuestData = other.visitorQuestData;
		}

		[JsonConstructor]
		protected PersonVisitorData() { }
	}

	/// <summary>
	/// Tuning values are read from JSON under the names given in each JsonProperty. The private
	/// setters are reachable only through Json.NET or this class.
	/// </summary>
	[JsonObject]
	public sealed class TrainerIdleReward
	{
		[JsonProperty("minimumThresholdInSeconds")]
		public float MinimumThresholdInSeconds { get; private set; }

		[JsonProperty("fitBucksCost")]
		public int FitBucksCost { get; private set; }

		[JsonProperty("coinsAmountPowerCoefficient")]
		public float CoinsAmountPowerCoefficient { get; private set; }

		[JsonProperty("coinsAmountCorrectionCoefficient")]
		public float CoinsAmountCorrectionCoefficient { get; private set; }

		[JsonProperty("hardLimitDurationInSeconds")]
		public float HardLimitDurationInSeconds { get; private set; }

		[JsonProperty("multiplyCoefficient")]
		public float MultiplyCoefficient { get; private set; }
	}
}
