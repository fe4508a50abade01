/*
 * Defines conditions that raise a Triggered event: a level trigger activates when the player's
 * level equals a configured level (or exceeds it, if allowed), and a time trigger activates once
 * UTC now reaches an expiration time. Triggers are read from JSON with only opted-in properties,
 * then Prepare injects dependencies and calls Subscribe to hook signals, and Dispose clears
 * HasTriggered and unhooks them. Check tests the condition right away, while the signal listeners
 * test it again later. The generic base copies progress from earlier triggers of the same concrete
 * type, which TimeTrigger uses to keep its activation time.
 */
namespace GalraLio.MyGym.Logic.Common.Triggers
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using strange.extensions.injector.api;
    using GalraLio.MyGym.Core.Strange.Entities;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.PlayerProfile.Facade;

    [JsonObject(MemberSerialization.OptIn)]
    public class LevelTrigger: Trigger
    {
        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [JsonProperty("level")]
        public int Level { get; private set; }

        [JsonProperty("allow_bigger_levels")]
        public bool AllowBiggerLevels { get; private set; }

        public override void Check()
        {
            // Reads the profile's current level so a level already reached activates without
            // waiting for a level-up signal.
            this.TryActivate(this.PlayerProfile.level);
        }

        protected override void Subscribe()
        {
            this.LevelUpSignal.AddListener(this.OnLevelUp);
        }

        private void OnLevelUp(int lvl)
        {
            this.TryActivate(lvl);
        }

        private void TryActivate(int lvl)
        {
            // Example with Level 5: if AllowBiggerLevels is false, only 5 activates; if true, 5, 6
            // and higher activate; 4 never does.
            if(lvl == this.Level || (this.AllowBiggerLevels && lvl >= this.Level))
            {
                this.Activate();
            }
        }

        protected override void Unsubscribe()
        {
            this.LevelUpSignal.RemoveListener(this.OnLevelUp);
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class TimeTrigger: Trigger<TimeTrigger>
    {
        [Inject("Game")]
        public SignalScheduler SignalScheduler { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        [Inject]
        public TimerElapsed TimerElapsed { get; set; }

        [JsonProperty("minutes")]
        public int Minutes { get; private set; }

        [JsonProperty("date")]
        public DateTime Deadline { get; private set; }

        [JsonProperty("active_since")]
        public DateTime ActivationTime { get; private set; }

        public DateTime ExpirationTime
        {
            get
            {
                // With no stored activation time this falls back to MaxValue, so the minutes path
                // can never expire. Example: active since 10:00, Minutes 30, Deadline 10:20 gives
                // 10:20 (the earlier one); with no Deadline it gives 10:30; with Minutes 0 it
                // gives the Deadline.
                var fromLegacyDate = this.ActivationTime == default(DateTime) ? System.DateTime.MaxValue : this.ActivationTime + TimeSpan.FromMinutes(this.Minutes);

                if(this.Deadline == default(DateTime))
                {
                    return fromLegacyDate;
                }

                // Zero minutes lets the deadline decide alone, even when an activation time is
                // stored.
                if(this.Minutes == 0)
                {
                    return this.Deadline;
                }

                if(fromLegacyDate > this.Deadline)
                {
                    return this.Deadline;
                }

                return fromLegacyDate;
            }
        }

        public override void Check()
        {
            if(this.DateTime.UtcNow >= this.ExpirationTime)
            {
                this.Activate();
            }
        }

        protected override void Subscribe()
        {
            // The activation time is stamped only the first time, so a value loaded from JSON or
            // imported from an earlier trigger keeps its countdown.
            if(this.ActivationTime == default(DateTime))
            {
                this.ActivationTime = this.DateTime.UtcNow;
            }

            // The listener is added before scheduling so the scheduled TimerElapsed signal runs
            // Check.
            this.TimerElapsed.AddListener(this.Check);
            DateTime dateTime = this.ExpirationTime.ToUniversalTime();
            this.SignalScheduler.Schedule<TimerElapsed>(dateTime, false);
        }

        protected override void Unsubscribe()
        {
            // The null-conditional lets Dispose run on a trigger that was never prepared and so
            // never injected.
            this.TimerElapsed?.RemoveListener(this.Check);
        }

        protected override void ImportProgressFrom(TimeTrigger trigger)
        {
            // Only the activation time carries over; Minutes and Deadline stay as this trigger's
            // own config set them.
            this.ActivationTime = trigger.ActivationTime;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Trigger
    {
        public abstract void Check();

        public bool HasTriggered { get; private set; }

        /// <summary>
        /// Starting from an empty delegate lets Activate invoke the event without a null check.
        /// </summary>
        public event Action Triggered = () => { };

        public void Prepare(IInjectionBinder binder)
        {
            // Injection has to come first because Subscribe uses the injected signals and
            // services.
            binder.injector.Inject(this, false);
            this.Subscribe();
        }

        protected void Activate()
        {
            // HasTriggered is set before the handlers run, so they already see it as true.
            this.HasTriggered = true;
            this.Triggered();
        }

        public void Dispose()
        {
            this.HasTriggered = false;
            this.Unsubscribe();
        }

        public void Reset()
        {
            // Drops every handler by swapping in a fresh empty delegate; HasTriggered and signal
            // subscriptions are left as they are.
            this.Triggered = () => { };
        }

        public virtual void ImportProgressFrom(System.Collections.Generic.List<Trigger> triggers)
        {
        }

        protected virtual void Subscribe()
        {
        }

        protected virtual void Unsubscribe()
        {
        }
    }

    public abstract class Trigger<T>: Trigger where T: Trigger<T>
    {
        public override void ImportProgressFrom(System.Collections.Generic.List<Trigger> triggers)
        {
            if(triggers == null)
            {
                return;
            }

            // Only triggers of the same concrete type are used; with several matches each is
            // imported in list order, so the last one's progress stays. A null list imports
            // nothing.
            foreach(var trigger in triggers.OfType<T>())
            {
                this.ImportProgressFrom(trigger);
            }
        }

        protected abstract void ImportProgressFrom(T trigger);
    }
}
