/*
 * Detects calendar-day changes and announces them through NewDayStarted with the number of days
 * passed, both while running, by polling every frame, and once after a save is loaded. Time comes
 * from the injected IDateTime: inside this class DateTime.Now binds to that property, not the
 * system clock.
 */
using System;
using GalraLio.MyGym.Core.Strange;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.Logic{
    public class NextDayDetector
    {
        [Inject] public NewDayStarted NewDayStarted { get; set; }
        [Inject] public ICoroutineProvider CoroutineProvider { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        private DateTime Today => DateTime.Now.Date;
        
        private DateTime _yesterday;
        
        [PostConstruct]
        public void Init()
        {
            _yesterday = Today;
            CoroutineProvider.PerformOnUpdate(Update);
        }
        
        public void Update()
        {
            DateTime today = Today;
            // Example: Today the 6th against a stored 5th gives one day and dispatches 1; an
            // earlier date only logs and keeps the stored date.
            if(_yesterday != today)
            {
                TimeSpan diff = today - _yesterday;
                int daysPassed = (int)diff.TotalDays;
                if (daysPassed > 0)
                {
                    _yesterday = today;
                    
                    NewDayStarted.Dispatch(daysPassed);
                }
                else
                {
                    Debug.LogWarningFormat("NextDayDetector: zero or negative days passed: {0}. This is wrong, ignored!", daysPassed);
                }
            }
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            DateTime saveTime = DateTime.Now - timePassedSinceSave;
            // Compares calendar dates only: saved at 22:00, 3 hours passed, now 01:00 the next day
            // gives 1.
            int daysPassed = (int)(Today.Date - saveTime.Date).TotalDays;
            
            Debug.LogFormat("NextDayDetector: days passed {0}.", daysPassed);

            if (daysPassed > 0)
            {
                NewDayStarted.Dispatch(daysPassed);
            }
        }

        public TimeSpan TimeToNextDay()
        {
            // At 18:30 this returns 5:30:00.
            return new TimeSpan(1, 0, 0, 0) - DateTime.Now.TimeOfDay;
        }
    }
}
