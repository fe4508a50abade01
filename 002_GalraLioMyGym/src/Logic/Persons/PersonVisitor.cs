using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;

namespace GalraLio.MyGym.Logic.Persons
{
    /// <summary>
    /// A gym visitor: comes in with a quest drawn from the tables (exercises to do), trains on
    /// the player's equipment, and pays its coins and experience when the player collects the
    /// completed quest; then it leaves. A visitor that waits too long without any free
    /// equipment for its current exercise leaves unserved.
    /// </summary>
    public class PersonVisitor : Person, IPersonVisitorInfo
    {
        public static readonly string visitorSpawnRoomZoneName = "visitor_spawn";
        public static readonly string visitorDespawnRoomZoneName = "visitor_despawn";
        public static readonly string visitorLobbyRoomZoneName = "visitor_lobby";

        /// <summary>
        /// Seconds an idle visitor with an unfinished quest waits for usable equipment before it
        /// gives up and leaves.
        /// </summary>
        public static float unservedPatienceSeconds = 120f;

        [Inject] public LogicQuests LogicQuests { get; set; }

        protected new PersonVisitorData data => (PersonVisitorData)base.data;

        private VisitorQuestLogic quest;
        private float unservedTime;

        public override string spawnRoomZoneName => visitorSpawnRoomZoneName;
        public override string despawnRoomZoneName => visitorDespawnRoomZoneName;
        public override string lobbyRoomZoneName => visitorLobbyRoomZoneName;
        public override string idleZoneName => string.Empty;

        /// <summary>
        /// The visitor's quest, held by the visitor quest manager under this visitor's id.
        /// </summary>
        public VisitorQuestLogic visitorQuest
        {
            get
            {
                if (quest == null || quest.IsDeleted)
                    quest = LogicQuests?.visitorQuests?.GetVisitorQuest(id);
                return quest;
            }
            set => quest = value;
        }

        /// <summary>
        /// Whether selecting the visitor shows its quest card (a tutorial may hide it).
        /// </summary>
        public bool HaveVisitorCard { get; set; } = true;

        public bool CanSkipAll => isTraining && state == PersonState.Workout && TimeLeft > 0f && TimeLeft < float.MaxValue;

        public int SkipAllCost => CanSkipAll
            ? (SkipSettings?.CalculateCostForTime(TimeLeft)?.Currencies.Sum(c => (int)c.Amount) ?? 0)
            : 0;

        public float unservedSeconds => unservedTime;

        public PersonVisitor(PersonVisitorData personData) : base(personData) { }

        protected PersonVisitor(PersonVisitorData personData, Person convertFrom) : base(personData, convertFrom) { }

        public static Person Instantiate(PersonData personData, bool strict)
        {
            return personData.GetType() == typeof(PersonVisitorData)
                ? new PersonVisitor(personData as PersonVisitorData)
                : null;
        }

        /// <summary>
        /// A new visitor draws its quest from the tables at the player's level.
        /// </summary>
        public override void OnPostCreate(EntranceMode entranceMode)
        {
            if (visitorQuest == null && data.visitorQuestData != null && LogicQuests?.visitorQuests != null)
                visitorQuest = LogicQuests.visitorQuests.NewVisitorQuest(data.visitorQuestData);
            SetTask(new Tasks.TaskIdle());
            base.OnPostCreate(entranceMode);
        }

        public override QuestStage? GetQuestStage() => visitorQuest?.QuestStage;

        /// <summary>
        /// Collects a completed quest: the quest manager pays its rewards, then the visitor leaves.
        /// </summary>
        public override bool ClaimQuestRequest(bool forceClaim = false)
        {
            var q = visitorQuest;
            if (q == null || q.Claimed || (!q.Completed && !forceClaim) || isTraining)
                return false;
            if (forceClaim && !q.Completed)
                q.CompleteAllObjectives();
            if (!q.Claim())
                return false;
            LeaveRoom(false);
            SaveRequested?.Dispatch(SaveType.OnThisFrame);
            return true;
        }

        public override bool CanUseEquipment(Equipment equipment, int tier) =>
            base.CanUseEquipment(equipment, tier) && (visitorQuest == null || visitorQuest.CanUseEquipment(equipment.estateType));

        public override bool CanUseEquipment(Equipment equipment) =>
            base.CanUseEquipment(equipment) && (visitorQuest == null || visitorQuest.CanUseEquipment(equipment.estateType));

        /// <summary>
        /// A plain visitor with unfinished work can be handed to a trainer.
        /// </summary>
        public bool canAssignTrainer =>
            GetType() == typeof(PersonVisitor) && CanSetTask && visitorQuest != null && !visitorQuest.Completed;

        /// <summary>
        /// The first of the given equipment this visitor's quest can use that also passes fits.
        /// </summary>
        public Equipment SelectSuitableEquipment(IEnumerable<Equipment> equipments, Func<Equipment, bool> fits) =>
            equipments.FirstOrDefault(e => e != null && e.roomName == roomType && e.estateType.isUsable &&
                                           visitorQuest != null && visitorQuest.CanUseEquipment(e.estateType) && fits(e));

        /// <summary>
        /// The given estate types this visitor's quest can use.
        /// </summary>
        public List<EstateType> SelectSuitableEstateType(List<EstateType> estateTypes) =>
            estateTypes.Where(t => visitorQuest != null && visitorQuest.CanUseEquipment(t)).ToList();

        /// <summary>
        /// Picks, among the given equipment, a free piece this visitor can use and an exercise on it
        /// that advances its quest (the lowest tier first). Null when there is none.
        /// </summary>
        public Equipment SelectTrainingEquipmentCandidateAndExercise(IEnumerable<Equipment> equipments, out Exercise exercise)
        {
            exercise = null;
            var q = visitorQuest;
            if (q == null || q.Completed)
                return null;
            foreach (var equipment in equipments.Where(e => e != null && e.roomName == roomType &&
                                                           e.state == EquipmentState.Idle && CanUseEquipment(e)))
            {
                var candidate = equipment.estateType.exercises
                    .Where(x => equipment.CanDoExercise(x) && AdvancesQuest(q, x))
                    .OrderBy(x => x.tier)
                    .FirstOrDefault();
                if (candidate != null)
                {
                    exercise = candidate;
                    return equipment;
                }
            }
            return null;
        }

        /// <summary>
        /// Same fit rule as VisitorQuestLogic.CompleteStep: the exercise of an exercise objective,
        /// or any exercise training the stat of a stat objective.
        /// </summary>
        private static bool AdvancesQuest(VisitorQuestLogic q, Exercise exercise) =>
            q.Objectives.Any(o => !o.Completed &&
                (o.Type == VisitorQuestType.Exercise
                    ? o.Exercise != null && o.Exercise.id == exercise.id
                    : o.Type == VisitorQuestType.Stats && exercise.stats != null && exercise.stats.Get(o.ExerciseType) > 0));

        /// <summary>
        /// Runs an exercise that began while the game was closed: one that ended before the load
        /// counts for the quest as if trained live; one still running at load goes on live.
        /// dead is set when the visitor can no longer train.
        /// </summary>
        public bool DoOfflineExercise(out bool dead, Equipment equipment, Exercise exercise,
            DateTime startTime, DateTime loadTimeUTC, ExerciseInitiator initiator)
        {
            dead = !isNotLeavingOrDead || visitorQuest == null || visitorQuest.Completed;
            if (dead || equipment == null || exercise == null)
                return dead;
            var endTime = startTime + exercise.duration;
            if (endTime > loadTimeUTC)
                return ResumeExercise(equipment, exercise, initiator, endTime, ExerciseFlags.StartsInOffline);
            StaticEvent<Characters.CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
                .Send(this, equipment, exercise, initiator, ExerciseFlags.StartsInOffline | ExerciseFlags.EndsInOffline);
            return true;
        }

        /// <summary>
        /// While idle (or done with an exercise) with work left, the visitor counts how long no
        /// equipment it could use was free; past its patience it leaves unserved.
        /// </summary>
        public void UpdatePatience(float dt)
        {
            if ((state != PersonState.Idle && state != PersonState.ExerciseComplete) || GetType() != typeof(PersonVisitor) ||
                visitorQuest == null || visitorQuest.Completed || EquipmentManager == null)
            {
                unservedTime = 0f;
                return;
            }
            if (SelectTrainingEquipmentCandidateAndExercise(EquipmentManager.Equipments.Values, out _) != null)
            {
                unservedTime = 0f;
                return;
            }
            unservedTime += dt;
            if (unservedTime >= unservedPatienceSeconds)
            {
                unservedTime = 0f;
                LeaveRoom(false);
            }
        }

        public override void OnStateChanged(PersonState oldState, PersonState newState)
        {
            base.OnStateChanged(oldState, newState);
            if (newState != PersonState.Idle && newState != PersonState.ExerciseComplete)
                unservedTime = 0f;
        }

        public override PersonData Destroy(bool gameEnd = false)
        {
            var q = visitorQuest;
            if (!gameEnd && q != null && LogicQuests?.visitorQuests != null)
                LogicQuests.visitorQuests.RemoveQuest(q);
            return base.Destroy(gameEnd);
        }

        #region Conversions

        public PersonSportsman BecameSportsman(SportsmanType sportsmanType,
            out PersonVisitorData outVisitorData, out PersonSportsmanData outSportsmanData)
        {
            outVisitorData = data;
            outSportsmanData = new PersonSportsmanData(data, sportsmanType);
            DetachForConversion();
            return new PersonSportsman(outSportsmanData, this);
        }

        public PersonJuicer BecameJuicer(out PersonVisitorData outVisitorData, out PersonJuicerData outJuicerData)
        {
            outVisitorData = data;
            outJuicerData = new PersonJuicerData(data, new JuiceQuestData(id));
            DetachForConversion();
            return new PersonJuicer(outJuicerData, this);
        }

        public PersonTrainerClient BecameTrainerClient(out PersonVisitorData outVisitorData, out PersonTrainerClientData outClientData)
        {
            outVisitorData = data;
            outClientData = new PersonTrainerClientData(data);
            outClientData.state = data.state;
            DetachForConversion();
            var client = new PersonTrainerClient(outClientData, this);
            client.visitorQuest = quest;
            return client;
        }

        /// <summary>
        /// The old role stops acting; the new role object takes over its id and actor.
        /// </summary>
        private void DetachForConversion()
        {
            rootTask.SetTask(this, null);
        }

        #endregion
    }
}
