/*
 * Base for a quest objective that counts progress toward a goal held in its data object and
 * notifies a single callback once the goal is reached. CompleteSteps adds progress capped at the
 * goal and, when the goal is met, calls the private Complete, which invokes
 * OnObjectiveCompletedCallback or logs an error if none is set. Getters are virtual so subclasses
 * can redefine completion, progress and rewards.
 */
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// The base logic class for the quest objective.
    /// </summary>
    /// <typeparam name="QuestObjectiveDataT">The given logic contains a corresponding data</typeparam>
    public abstract class BaseQuestObjectiveLogic<QuestObjectiveDataT> where QuestObjectiveDataT : BaseQuestObjectiveData
    {
        public delegate void OnObjectiveCompleted(BaseQuestObjectiveLogic<QuestObjectiveDataT> quest);
        /// <summary>
        /// Set by the owner before progress arrives; when null, completion only logs an error.
        /// </summary>
        public OnObjectiveCompleted OnObjectiveCompletedCallback;

        protected QuestObjectiveDataT data;

        public virtual bool Completed => data.iterationsDone >= data.iterationsGoal;
        public virtual int CoinsReward => 0;
        public virtual int ExperienceReward => 0;

        public virtual int IterationsGoal => data.iterationsGoal;
        public virtual int IterationsDone => data.iterationsDone;
        public virtual int IterationsLeft => data.iterationsGoal - data.iterationsDone;


        public BaseQuestObjectiveLogic(QuestObjectiveDataT data)
        {
            this.data = data;
        }


        public virtual void CompleteSteps(int steps)
        {
            // Capped at the goal. Example: goal 5, done 3, steps 4 gives min(5, 7) = 5, so
            // Completed is true and the callback fires. Since Completed stays true, any later call
            // fires it again.
            data.iterationsDone = System.Math.Min(IterationsGoal, data.iterationsDone + steps);
            if(Completed)
            {
                Complete();
            }
        }
     
        public QuestObjectiveDataT GetData()
        {
            return data;
        }

        private void Complete()
        {
            // Re-checks Completed because subclasses may override it.
            if(Completed)
            {
                if (OnObjectiveCompletedCallback != null)
                    OnObjectiveCompletedCallback(this);
                else
                    Debug.LogError("OnObjectiveCompletedCallback is NULL");
            }
            else
            {
                Debug.LogError("Trying to complete uncompleted objective");
            }
        }
    }
}
