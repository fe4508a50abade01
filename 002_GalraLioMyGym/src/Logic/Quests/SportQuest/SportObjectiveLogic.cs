/*
 * Turns sport objective data into quest objective logic. The goal comes from the data, and
 * progress can come from a callback given at construction instead of the base counter. Objectives
 * sort by goal, largest first.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using static GalraLio.MyGym.Data.BalanceData;
using static GalraLio.MyGym.Data.BalanceData.QuestsBalance;
using static GalraLio.MyGym.Data.DataTables;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.View;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Quests.SportQuest
{
    public class SportObjectiveLogic<TObjectiveLogic> : BaseQuestObjectiveLogic<TObjectiveLogic>, IComparable<SportObjectiveLogic<TObjectiveLogic>>
        where TObjectiveLogic : Data.Quests.SportQuest.SportObjectiveData
    {
        public override int IterationsGoal => data.iterationsGoal;

        /// <summary>
        /// With a getter, its result is clamped to 0..IterationsGoal: goal 10 and getter 14 give
        /// 10, getter -3 gives 0. With a null getter the base class value is returned.
        /// </summary>
        public override int IterationsDone
        {
            get => iterationsDoneGetter != null 
                ? Math.Max(0, Math.Min(IterationsGoal, iterationsDoneGetter(this))) 
                : base.IterationsDone;
        }

        public Data.Person.SportsmanType sportsmanType
        { 
            get { return data.sportsmanType; }
        }
        
        /// <summary>
        /// Set only by the constructor and may be null, which switches IterationsDone to the base
        /// value.
        /// </summary>
        private IterationsDoneGetter iterationsDoneGetter;

        public delegate int IterationsDoneGetter(SportObjectiveLogic<TObjectiveLogic> objective);

        public SportObjectiveLogic(TObjectiveLogic data, IterationsDoneGetter iterationsDoneGetter)
            : base(data)
        {
            this.iterationsDoneGetter = iterationsDoneGetter;
        }

        /// <summary>
        /// Subtracts this goal from the other's, so sorting puts larger goals first: this goal 5
        /// against other goal 8 returns 3, placing this objective after the other.
        /// </summary>
        public int CompareTo(SportObjectiveLogic<TObjectiveLogic> other)
        {
            return other.IterationsGoal - IterationsGoal;
        }
    }
}
