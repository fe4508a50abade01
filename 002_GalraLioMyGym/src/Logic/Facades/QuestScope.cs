/*
 * Keeps an ordered list of quest logic objects of one type; callers fill and empty it with
 * AddQuest, RemoveQuest and Clear, and read it by index or as the whole list.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Quests;

namespace GalraLio.MyGym.Logic.Facades
{
    public class QuestScope<TQuestLogic, TQuestData> 
        where TQuestLogic : GalraLio.MyGym.Logic.Quests.Base.BaseQuestLogic<TQuestLogic, TQuestData>
        where TQuestData : BaseQuestData
    {
        public QuestScope()
        {
            quests = new List<TQuestLogic>();
        }

        protected List<TQuestLogic> quests { get; }

        public void AddQuest(TQuestLogic quest)
        {
            quests.Add(quest);
        }

        public void RemoveQuest(TQuestLogic quest)
        {
            quests.Remove(quest);
        }

        public void Clear()
        {
            quests.Clear();
        }

        public TQuestLogic GetQuest(int index)
        {
            // Any index outside 0 to Count-1, including every index on an empty scope, yields null
            // rather than an exception.
            if (index < 0 || index >= quests.Count)
            {
                return null;
            }

            return quests[index];
        }

        public List<TQuestLogic> GetQuestList()
        {
            // Returns the live list itself, so changes the caller makes to it show up in this
            // scope.
            return quests;
        }
    }
}
