/*
 * A timer icon with a skip button for an ISkippable process. SetData stores the process, passes it
 * to the base timer, and wires a click handler that awaits TrySkipAsync and ignores overlapping
 * clicks. PerformUpdate runs each frame and each second through the base timer. It chooses the
 * shown skip mode, which is Disabled while a skip is pending, and from that sets the cost text,
 * the currency or advertisement icon, the button's visibility and interactivity, the caption with
 * a percentage, the remaining time and the progress bar. Cleanup drops the process and the click
 * listeners.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.OverheadUI;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Skip
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Skip/Skip Icon")]
    public class SkipIcon : TimerIcon
    {
        /// <summary>
        /// This is an optional extra gate: `?.Invoke() != false` treats a missing callback as
        /// allowing the button.
        /// </summary>
        private Func<bool> onEnableButtonCheckCallback;

        private Text costText;
        private Text buttonText;
        private Image fitBucksIcon, advertisementIcon;
        private Slider durationBar;
        private Text activityName;
        private Button skipButton;
        private ISkippable skippable;

        /// <summary>
        /// True while TrySkipAsync is pending; repeat clicks return at once, and PerformUpdate
        /// shows Disabled mode meanwhile.
        /// </summary>
        private bool isSkipping;

        [UsedImplicitly]
        private new void Awake()
        {
            base.Awake();
            skipButton = GetComponent<Button>();
            // Falls back to a child named SkipBtn when the icon itself has no Button.
            if (skipButton == null)
            {
                skipButton = gameObject.GetComponentInChild<Button>("SkipBtn");
            }
            fitBucksIcon = gameObject.GetComponentInChild<Image>("FitBucksIcon");
            advertisementIcon = gameObject.GetComponentInChild<Image>("AdvertisementIcon");
            durationBar = gameObject.GetComponentInChild<Slider>("Duration");
            activityName = gameObject.GetComponentInChild<Text>("ActivityName");
        }

        public string Caption
        {
            set
            {
                activityName.text = value;
            }
        }

        public void SetData(ISkippable skippable, Action<SkipResult> onClick, Action onTimeout = null, Func<bool> onEnableButtonCheckCallback = null)
        {
            isSkipping = false;
            this.skippable = skippable;
            this.onEnableButtonCheckCallback = onEnableButtonCheckCallback;
            // This resolves to TimerIcon.SetData, which enables the component and runs
            // PerformUpdate at once; PerformUpdate reads this.skippable, so the field must be
            // assigned before this call.
            SetData(skippable, onTimeout);

            if (skipButton != null)
            {
                // Earlier listeners are removed, so only the handler for the newest process runs.
                skipButton.onClick.RemoveAllListeners();
                skipButton.onClick.AddListener(async () =>
                {
                    if (isSkipping) return;

                    isSkipping = true;
                    SkipResult skipResult;
                    // The finally block clears isSkipping even when TrySkipAsync throws; the
                    // exception then leaves the handler and onClick is not called.
                    try
                    {
                        skipResult = await this.skippable.TrySkipAsync();
                    }
                    finally
                    {
                        isSkipping = false;
                    }

                    if (skipResult == SkipResult.Skipped)
                    {
                        // After a successful skip, clicks do nothing until SetData wires a new
                        // handler.
                        skipButton.onClick.RemoveAllListeners();
                    }

                    // onClick gets every result, not only Skipped.
                    if (onClick != null)
                    {
                        onClick(skipResult);
                    }
                });
            }
        }

        private string CostValue
        {
            set
            {
                // The Text is looked up on first assignment and cached; if none is found, the
                // assignment is ignored and is looked up again next time.
                if (costText == null)
                {
                    costText = gameObject.GetComponentInSelfOrChild<Text>("SkipCostTxt");
                    if (costText == null)
                        return;
                }

                costText.text = value;
                // An empty value hides the text object rather than showing blank text.
                costText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        private string ButtonText
        {
            set
            {
                if (buttonText == null)
                {
                    buttonText = gameObject.GetComponentInSelfOrChild<Text>("SkipTxt");
                    if (buttonText == null)
                        return;
                }

                buttonText.text = value;
                buttonText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        protected override void PerformUpdate()
        {
            var timeTotal = skippable.TotalTime;
            var timeLeft = this.skippable.TimeLeft;
            // Rounded to the nearest second, so 0.4 seconds left reads 0 and takes the timeout
            // branch.
            var timeLeftInt = TimeLeftNoFractions;

            // A finite time whose rounded value is zero clears the texts and disables the
            // component, which stops Update and the base coroutine, then fires the one-shot
            // timeout callback.
            if (timeLeft < Single.MaxValue && timeLeftInt <= 0)
            {
                CostValue = string.Empty;
                TimeValue = string.Empty;
                enabled = false;
                OnTimeout();
            }
            else
            {
                var skipMode = isSkipping ? SkipMode.Disabled : skippable.SkipMode;

                var buttonText = string.Empty;
                switch (skipMode)
                {
                    case SkipMode.Disabled:
                        CostValue = string.Empty;
                        fitBucksIcon.gameObject.SetActive(false);
                        advertisementIcon.gameObject.SetActive(false);
                        skipButton?.gameObject.SetActive(false);
                        break;
                    case SkipMode.CostOrFree:
                        var cost = skippable.SkipCost;
                        // The null-conditional chain yields 0 when there is no cost or no FitBucks
                        // entry, and that goes to the free branch.
                        var skipCost = cost?.FitBucks()?.Amount ?? 0;
                        if (cost == null || skipCost <= 0)
                        {
                            buttonText = Data.Loc.Get("idFree");
                            CostValue = string.Empty;
                            fitBucksIcon.gameObject.SetActive(false);
                            advertisementIcon.gameObject.SetActive(false);
                            skipButton.interactable = true;
                            skipButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            buttonText = Data.Loc.Get("idSkip");
                            CostValue = PrintHelper.FormatCurrencyAmount(skipCost);
                            skipButton.interactable = true;
                            fitBucksIcon.gameObject.SetActive(true);
                            advertisementIcon.gameObject.SetActive(false);
                            skipButton.interactable = true;
                            skipButton?.gameObject.SetActive(skipCost >= 0);
                        }
                        break;
                    case SkipMode.Advertisement:
                        buttonText = Data.Loc.Get("idSkip");
                        CostValue = string.Empty;
                        fitBucksIcon.gameObject.SetActive(false);
                        advertisementIcon.gameObject.SetActive(true);
                        skipButton.interactable = true;
                        skipButton.gameObject.SetActive(true);
                        break;
                }

                // Example: a SkipRatio of 0.5 appends " 50%"; the int cast truncates, so 0.999
                // shows 99%. A ratio of 1 or more shows the text alone.
                var skipRatio = skippable.SkipSettings.SkipRatio;
                ButtonText = skipRatio < 1f
                    ? buttonText + $" {(int) (skipRatio * 100)}%"
                    : buttonText;

                if (skipButton != null)
                {
                    // This overrides the interactable values set in the switch: the mode must not
                    // be Disabled, and the gate must not return false.
                    skipButton.interactable = skipMode != SkipMode.Disabled && onEnableButtonCheckCallback?.Invoke() != false;
                }

                // TimeLeft is the base value clamped at zero; a value at Single.MaxValue is shown
                // as the ∞ sign.
                TimeValue = TimeLeft >= Single.MaxValue ? "∞"
                    :PrintHelper.GetTimeString(TimeSpan.FromSeconds(TimeLeftNoFractions));
            }

            // This runs after both branches, including right after a timeout; an unbounded left or
            // total time fills the bar.
            if (timeLeft >= Single.MaxValue || timeTotal >= Single.MaxValue)
            {
                durationBar.value = 1;
                return;
            }

            // A zero total, or time left above the total, empties the bar and avoids dividing by
            // zero.
            if (timeTotal <= 0 || TimeLeft > timeTotal)
            {
                durationBar.value = 0;
                return;
            }

            // Example: total 60 and left 15 give 1 - 0.25 = 0.75, so the bar fills as time runs
            // down.
            durationBar.value = 1 - (timeLeft / timeTotal);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            skippable = null;
            // skipButton is null when neither this object nor a SkipBtn child has a Button.
            skipButton?.onClick.RemoveAllListeners();
        }
    }
}
