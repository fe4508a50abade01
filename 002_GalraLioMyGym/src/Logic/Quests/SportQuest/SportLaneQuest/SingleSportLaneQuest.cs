/*
 * Wraps one lane quest's data together with its sportsman objectives. It reports which objectives
 * need more available sportsmen than the manager currently counts as idle, entering or finished
 * with an exercise. It also exposes the data's type id and rewards, can force the quest to
 * completion, and orders quests by their total iteration goal.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest
{
    public class SingleSportLaneQuest : BaseQuestLogicWithObjectives<SingleSportLaneQuest, SportLaneQuestData, SportObjectiveLogic<SportObjectiveData>, SportObjectiveData>, IComparable<SingleSportLaneQuest>
    {
        public SingleSportLaneQuest(SportLaneQuestData data) : base(data) { }

        public SportsmanCostUnit[] GetSporsmenShortage(LogicSportsmen sportsmanManager)
        {
            // Keeps only the objectives whose goal exceeds the count of sportsmen of that type in
            // the three listed states.
            SportObjectiveLogic<SportObjectiveData>[] riddedObjectives = Objectives.Where(o => o.IterationsGoal > sportsmanManager.GetSportsmanCount(o.sportsmanType,
                                                                                                                                                     null,
                                                                                                                                                     PersonState.Idle,
                                                                                                                                                     PersonState.Entering,
                                                                                                                                                     PersonState.ExerciseComplete))
                                                                                     .ToArray();
            // Sized to the short objectives alone, so its indices do not match positions in
            // Objectives.
            SportsmanCostUnit[] compactArray = new SportsmanCostUnit[riddedObjectives.Length];

            for (int i = 0; i < riddedObjectives.Length; i++)
            {
                int count = sportsmanManager.GetSportsmanCount(riddedObjectives[i].sportsmanType,
                                                               null,
                                                               PersonState.Idle,
                                                               PersonState.Entering,
                                                               PersonState.ExerciseComplete);
                compactArray[i].sportsmanType = riddedObjectives[i].sportsmanType;
                // Example: a goal of 5 with 2 available sportsmen gives a shortage of 3.
                compactArray[i].count = riddedObjectives[i].IterationsGoal - count;
            }

            return compactArray;
        }

        public string questTypeId
        {
            get { return data.questTypeId; }
            set { data.questTypeId = value; }
        }

        public SportQuestReward[] rewards { get { return data.rewards; } }

        public void ForceComplete()
        {
            // Completes ten steps of the current objective per pass until the quest reports
            // Completed, so the loop depends on CurrentObjective moving on as each objective
            // finishes.
            while (!Completed)
                CurrentObjective.CompleteSteps(10);
        }

        public void AddObjective(SportObjectiveLogic<SportObjectiveData> objectiveLogic)
        {
            base.AddObjective(objectiveLogic);
        }

        public int CompareTo(SingleSportLaneQuest other)
        {
            // Ordering is by the difference of summed goals; for example, 12 against 8 gives 4, so
            // the first quest sorts after the second.
            return Objectives.Sum(o => o.IterationsGoal) - other.Objectives.Sum(o => o.IterationsGoal);
        }
    }
}
