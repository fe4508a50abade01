/*
 * Countdown sign for a pending unlock. It reads the timed process live each time the binding asks,
 * so progress advances without a new template.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    [UnityWeld.Binding.Binding]
    public class UnlockingZone : ZoneSignTemplate
    {
        private readonly ITimedProcess timedProcess;

        public UnlockingZone(ITimedProcess timedProcess)
        {
            this.timedProcess = timedProcess;
        }

        /// <summary>
        /// Fraction elapsed: a total of 100 s with 25 s left gives 1 - 0.25 = 0.75.
        /// </summary>
        [UnityWeld.Binding.Binding]
        public float TimeProcess => 1f - timedProcess.TimeLeft / timedProcess.TotalTime;

        [UnityWeld.Binding.Binding]
        public string Text
        {
            get
            {
                float timeLeft = timedProcess.TimeLeft;
                // With under one second left, the text becomes the localized completed label
                // instead of a time.
                if (timeLeft < 1.0f)
                {
                    return Loc.Get("idCompleted");
                }

                return PrintHelper.GetTimeString(timeLeft);
            }
        }
    }
}
