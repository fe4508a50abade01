/*
 * Acts as the timed process for the TimerIcon on the same object, counting down to the configured
 * event start. TotalTime is zero. TimeLeft is the start time minus the injected clock's UtcNow, in
 * seconds, so it goes negative once the event has begun.
 */
using System;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.HUD;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    [RequireComponent(typeof(TimerIcon))]
    public class TreeLockedPopUp : strange.extensions.mediation.impl.View, ITimedProcess
    {
        [Inject]
        public XmasTimeline XmasTimeline { get; set; }

        [Inject]
        public IDateTime DateTime { get; set; }

        protected override void Start() {
            base.Start();
            GetComponent<TimerIcon>()?.SetData(this, null);
        }

        public DateTime EndTime => XmasTimeline.Config.StartOfChristmasEvent;
        public float TotalTime => 0;

        public float TimeLeft =>
            (float) (XmasTimeline.Config.StartOfChristmasEvent - DateTime.UtcNow).TotalSeconds;
    }
}
