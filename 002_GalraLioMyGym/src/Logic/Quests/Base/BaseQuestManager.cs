/*
 * Abstract base for a manager that owns an ordered list of quests of one kind and reacts to their
 * completed, claimed and time-ran-out signals. Start attaches the three handlers and OnDestroy
 * drops every quest and detaches them, so the two should be paired. Subclasses add, insert and
 * remove quests through the protected helpers, which also subscribe or unsubscribe each quest so
 * that list membership and quest subscriptions stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Quests.Base
{
    /// <summary>
    /// A facade logic class for a set of quests, e.g. normal quests, tournament quests, etc.
    /// </summary>
    public abstract class BaseQuestManager<TLogic, TData> : BaseLogicNested
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
    {
        #region Private fields
        [Inject] public IRewarder Rewarder { get; set; }
        [Inject] public IStorage Storage { get; set; }
        /// <summary>
        /// Signal types are closed over TLogic and TData, so each quest kind has its own signal
        /// types; Start attaches handlers and OnDestroy detaches them.
        /// </summary>
        [Inject] public QuestCompleted<TLogic, TData> QuestCompleted { get; set; }
        [Inject] public QuestClaimed<TLogic, TData> QuestClaimed { get; set; }
        [Inject] public QuestTimeRunOut<TLogic, TData> QuestTimeRunOut { get; set; }

        /// <summary>
        /// Kept in display order; every entry has had Subscribe called on it.
        /// </summary>
        protected readonly List<TLogic> quests = new List<TLogic>();
        #endregion


        //-------------------------------------------------
        #region Properties
        //-------------------------------------------------
        public List<TLogic> Quests => quests.ToList();
        #endregion


        //-------------------------------------------------
        #region Public functions
        //-------------------------------------------------
        public virtual void Start()
        {
            QuestCompleted.AddListener(OnQuestCompleted);
            QuestClaimed.AddListener(OnQuestClaimed);
            QuestTimeRunOut.AddListener(OnQuestTimeRunOut);
        }


        public virtual void OnDestroy()
        {
            // Clearing first unsubscribes every quest before the manager stops listening.
            Clear();
            QuestCompleted.RemoveListener(OnQuestCompleted);
            QuestClaimed.RemoveListener(OnQuestClaimed);
            QuestTimeRunOut.RemoveListener(OnQuestTimeRunOut);
        }


        public int UnclaimedQuestsCount()
        {
            return quests.Count(x => !x.Claimed);
        }


        public int ActualQuestsCount()
        {
            // Counts quests whose Timer is null.
            return quests.Count(x => x.Timer is null);
        }
        #endregion


        //-------------------------------------------------
        #region Protected functions
        //-------------------------------------------------
        /// <summary>
        /// Inserts the quest by the given index or adds to the end.
        /// </summary>
        /// <param name="quest">A quest to insert.</param>
        /// <param name="index">Index of insertion. If negative or greater than the number of quests, adds to the end</param>
        protected virtual void InsertQuest(TLogic quest, int index = 0)
        {
            // Index equal to Count is valid for Insert and appends. Example with 3 quests: index 3
            // appends silently, index 5 or -1 logs a warning and also appends.
            if (index < 0 || index > quests.Count)
            {
                Debug.LogWarning($"Incorrect index {index}:{quest}");
                quests.Add(quest);
            }
            else
            {
                quests.Insert(index, quest);
            }
            quest.Subscribe();
        }


        protected void AddQuest(TLogic quest)
        {
            quests.Add(quest);
            quest.Subscribe();
        }


        protected int RemoveQuest(TLogic quest)
        {
            // Returns the former position, or -1 when the quest was not in the list; Unsubscribe
            // is called either way.
            var result = quests.IndexOf(quest);
            quests.Remove(quest);
            quest.Unsubscribe();
            return result;
        }


        protected void Clear()
        {
            foreach (var quest in quests)
            {
                quest.Unsubscribe();
            }

            // Clearing after the loop avoids changing the list while it is being enumerated.
            quests.Clear();
        }


        /// <summary>
        /// Empty hooks; subclasses override them to react to the signals attached in Start.
        /// </summary>
        protected virtual void OnQuestCompleted(BaseQuestLogic<TLogic, TData> quest)
        {
        }


        protected virtual void OnQuestClaimed(BaseQuestLogic<TLogic, TData> quest)
        {
        }


        protected virtual void OnQuestTimeRunOut(BaseQuestLogic<TLogic, TData> quest)
        {
        }
        #endregion
    }
}
