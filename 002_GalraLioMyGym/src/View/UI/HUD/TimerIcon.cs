/*
 * An overhead icon that shows the time left on an ITimedProcess and fires a one-shot callback when
 * the time runs out. SetData stores the process and callback, enables the component and updates at
 * once. After that, PerformUpdate runs every frame from Update and once a second from a coroutine
 * started in OnEnable and stopped in OnDisable. When the rounded time reaches zero, the text is
 * cleared, the component is disabled and the callback runs. Subclasses such as the skip icon
 * override PerformUpdate.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Timer Icon")]
    public class TimerIcon : GenericOverheadIcon
    {
        private Action onTimeout;
        private IEnumerator updateJob;
        protected Text timeText;

        [SerializeField, EditorAssigned] protected bool localTime = false;

        protected ITimedProcess TimedProcess { get; private set; }

        protected void Update()
        {
            PerformUpdate();
        }

        protected void OnEnable()
        {
            // This guard keeps a second coroutine from starting while one is still held.
            if (updateJob == null)
            {
                updateJob = UpdateJob();
                StartCoroutine(updateJob);
            }
        }

        protected void OnDisable()
        {
            if (updateJob != null)
            {
                StopCoroutine(updateJob);
                updateJob = null;
            }
        }

        public void SetData(ITimedProcess timedProcess, Action onTimeout = null)
        {
            TimedProcess = timedProcess;
            this.onTimeout = onTimeout;
            enabled = true;
            PerformUpdate();
        }

        protected float TimeLeft
        {
            get
            {
                var timeLeft = TimedProcess == null ? 0f : TimedProcess.TimeLeft;
                // A missing process reads 0, and negative values clamp to 0.
                return timeLeft <= 0f ? 0f : timeLeft;
            }
        }

        protected int TimeLeftNoFractions
        {
            // Rounds to the nearest second, so 0.4 seconds reads 0 and counts as timed out.
            get { return Mathf.RoundToInt(TimeLeft); }
        }

        protected string TimeValue
        {
            set
            {
                if (timeText == null)
                {
                    timeText = gameObject.GetComponentInSelfOrChild<Text>("DurationTxt");
                    if (timeText == null)
                        return;
                }

                timeText.text = value;
                timeText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        protected virtual void PerformUpdate()
        {
            if (TimedProcess == null) return;
            // An end time of DateTime.MaxValue shows ∞ and never times out.
            if (TimedProcess.EndTime == DateTime.MaxValue)
            {
                TimeValue = "∞";
                return;
            }
            int timeLeft = TimeLeftNoFractions;
            if (timeLeft > 0)
            {
                TimeValue = PrintHelper.GetTimeString(timeLeft);
            }
            else
            {
                TimeValue = string.Empty;
                // Disabling stops Update and triggers OnDisable, which stops the coroutine.
                enabled = false;
                OnTimeout();
            }
        }

        protected void OnTimeout()
        {
            if (onTimeout != null)
            {
                // The field is cleared before the call, so the callback runs at most once even if
                // it leads to another timeout.
                var c = onTimeout;
                onTimeout = null;
                c.Invoke();
            }
        }

        public virtual void Cleanup()
        {
            onTimeout = null;
            enabled = false;
            TimedProcess = null;

        }

        [Serializable]
        public class Holder : OverheadIconInstanceHolder<TimerIcon>
        {
            public Holder() { }
            public Holder(TimerIcon prefab, MonoBehaviour owner = null, bool persistent = false) : base(prefab, owner, persistent) { }
        }

        public IEnumerator UpdateJob()
        {
            // The first yield delays by one frame; the loop ends once the component is disabled.
            yield return null;
            while (enabled)
            {
                PerformUpdate();
                yield return new WaitForSeconds(1);
            }
            // Cleared so a later OnEnable can start a fresh coroutine.
            updateJob = null;
        }
    }
}
