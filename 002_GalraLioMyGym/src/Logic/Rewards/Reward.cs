/*
 * Base class for rewards: each subclass supplies its type and its granting step, and Give runs
 * that step and then dispatches a save for this frame. SaveRequested must therefore be injected
 * before Give is called.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Logic.Rewards
{
    public abstract class Reward
    {
        public abstract RewardType Type { get; }

        protected abstract void GiveInternal();

        [Inject]
        public SaveRequested SaveRequested { get; set; }
        
        [Inject]
        public IAnalytics Analytics { get; set; }

        public virtual string RewardPrefix => "+";
        public int Amount { get; private set; }

        protected Reward(int amount)
        {
            Amount = amount;
        }

        protected Reward()
        {
        }

        public void Give()
        {
            GiveInternal();
            SaveRequested.Dispatch(SaveType.OnThisFrame);
        }
    }
}
