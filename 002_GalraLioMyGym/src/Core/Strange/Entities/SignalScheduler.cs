/*
 * Dispatches Strange signals by type at set UTC times, once or repeatedly. Schedule and
 * SchedulePeriodicly add entries to a shared list. The coroutine, started after injection, checks
 * the list every half second. It re-arms or removes each due entry before getting the signal
 * instance from the binder and dispatching it.
 */
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class SignalScheduler
    {
        [Inject]
        public IInjectionBinder Binder
        {
            get;
            set;
        }

        [Inject("Global")]
        public virtual ICoroutineProvider Coroutiner
        {
            get;
            set;
        }

        /// <summary>
        /// Holds both one-off and periodic entries. With unique set, the whole list is rebuilt
        /// without entries of the same signal type, so there is at most one entry per type.
        /// </summary>
        private List<ScheduledSignal> schedule = new List<ScheduledSignal>();

        [PostConstruct]
        public void Init()
        {
            // The coroutine begins as soon as injection completes. It has no exit condition, so it
            // runs for as long as the provider keeps it alive.
            Coroutiner.StartCoroutine(SchedulerRoutine());
        }

        /// <summary>
        /// Schedule signal dispatching at some specific time. If time is in the past,
        /// dispatches immediately.
        /// </summary>
        public void Schedule<T>(DateTime time, bool unique = true) where T : Signal
        {
            if (unique)
            {
                schedule =
                    (from task in schedule
                     where task.Signal != typeof(T)
                     select task).ToList();
            }

            // Times are compared with DateTime.UtcNow, so callers must pass UTC. A past time fires
            // on the next half-second check.
            schedule.Add(new ScheduledSignal()
            {
                Signal = typeof(T),
                Time = time
            });
        }

        /// <summary>
        /// Schedule signal periodic dispatching. First dispatch (time + timespan).
        /// </summary>
        public void SchedulePeriodicly<T>(TimeSpan period, bool unique = true) where T : Signal
        {
            if (unique)
            {
                schedule =
                    (from task in schedule
                     where task.Signal != typeof(T)
                     select task).ToList();
            }

            // The first fire time is measured from the moment of scheduling. For example, a 10 s
            // period scheduled at 12:00:00 UTC first fires at the first check at or after
            // 12:00:10.
            schedule.Add(new ScheduledSignal()
            {
                Signal = typeof(T),
                Time = DateTime.UtcNow + period,
                isPeriodical = true,
                period = period
            });
        }

        private IEnumerator SchedulerRoutine()
        {
            while (true)
            {
                DateTime now = DateTime.UtcNow; // UTC time
                // Walking backwards lets entries be removed during the loop without skipping the
                // next one.
                for (int i = schedule.Count - 1; i >= 0; i--)
                {
                    ScheduledSignal curTime = schedule[i];
                    if (curTime.Time <= now)
                    {
                        if (curTime.isPeriodical)
                        {
                            // The next fire time is counted from this check, not from the previous
                            // target. Lateness of up to half a second therefore carries into every
                            // following period.
                            curTime.Time = now + curTime.period;
                        }
                        else
                        {
                            // The entry is removed before dispatch, so a listener that schedules
                            // the same signal again adds a new entry.
                            schedule.Remove(curTime);
                        }

                        // Yes. Crazy. But this is only way to call difinite Signal.
                        Signal signal = (Signal)Binder.GetInstance(curTime.Signal);
                        // Binder.GetInstance resolves the signal through the injection bindings,
                        // so listeners attached to that bound signal are the ones notified.
                        signal.Dispatch();
                    }
                }

                // This is the scheduler's resolution: no signal fires more than about half a
                // second after it is due, apart from frame delays.
                yield return new WaitForSeconds(0.5f);
            }
        }

        private class ScheduledSignal
        {
            public DateTime Time;
            public Type Signal;
            public bool isPeriodical;
            public TimeSpan period;
        }
    }
}
