/*
 * Turns career gameplay signals into analytics events. Subscribe attaches one handler to each
 * injected signal, and Unsubscribe detaches the same handlers. Each handler sends one GameEvent
 * with a fixed event name and parameters read from the signal payload. The private Get* helpers
 * build the parameters that several events share. They read player level and wallet balance when
 * the handler runs, so those values reflect state at dispatch time and are not cached.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Persons.Training;

namespace GalraLio.MyGym.Modules.Career.Analytics
{
    public class CareerEventsRouter : AnalyticEventsRouter
    {
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public IWallet Wallet { get; set; }
        [Inject] public TrainingSequenceStarted TrainingSequenceStarted { get; set; }
        [Inject] public SingleExerciseStarted SingleExerciseStarted { get; set; }
        [Inject] public CareeristLevelUp CareeristLevelUp { get; set; }
        [Inject] public CareeristStatLevelUp CareeristStatLevelUp { get; set; }
        [Inject] public StartMiniGame StartMiniGame { get; set; }
        [Inject] public MiniGameComplete MiniGameComplete { get; set; }
        [Inject] public SingleExerciseSkipped SingleExerciseSkipped { get; set; }
        [Inject] public TrainingProgramSkipped TrainingProgramSkipped { get; set; }
        [Inject] public CareeristEnergyPurchased CareeristEnergyPurchased { get; set; }

        /// <summary>
        /// Returns a constant id; no handler passes a careerist here, so every event reports the
        /// same SportsmanId value.
        /// </summary>
        private GameEventParam GetSportsmanId()
        {
            return new GameEventParam("SportsmanId", "Careerist_1");
        }

        /// <summary>
        /// Reports the careerist's experience level, not a stat level; a payload with a null
        /// careerist throws NullReferenceException here.
        /// </summary>
        private GameEventParam GetSportsmanLevel(Careerist careerist)
        {
            return new GameEventParam("SportsmanLevel", careerist.ExpLevel.Level);
        }

        private GameEventParam GetPlayerLevel()
        {
            return new GameEventParam("PlayerLevel", PlayerProfile.level);
        }

        /// <summary>
        /// The parameter name comes from the enum member's text, so CurrencyType.Gold gives the key
        /// "Gold_Balance"; renaming an enum member changes the reported key.
        /// </summary>
        private GameEventParam GetCurrentCurrencyBalance(CurrencyType type)
        {
            return new GameEventParam(type + "_Balance", Wallet.GetAmountOf(type));
        }

        /// <summary>
        /// Each AddListener here needs a matching RemoveListener in Unsubscribe with the same
        /// method group, or the handler stays attached.
        /// </summary>
        protected override void Subscribe()
        {
            SingleExerciseStarted.AddListener(OnSingleExerciseStarted);
            TrainingSequenceStarted.AddListener(OnTrainingSequenceStarted);
            CareeristLevelUp.AddListener(OnSportsmanLevelUp);
            CareeristStatLevelUp.AddListener(OnCareeristStatLevelUp);
            StartMiniGame.AddListener(OnMiniGameStarted);
            MiniGameComplete.AddListener(OnMiniGameComplete);
            SingleExerciseSkipped.AddListener(OnSingleExerciseSkipped);
            TrainingProgramSkipped.AddListener(OnTrainingProgramSkipped);
            CareeristEnergyPurchased.AddListener(OnCareeristEnergyPurchased);
        }

        /// <summary>
        /// XpReward and ResultTime are taken as already computed in the results payload; this
        /// handler does no reward math of its own.
        /// </summary>
        private void OnMiniGameComplete(MiniGameResults results)
        {
            Analytics.GameEvent("SportEventFinish",
                new GameEventParam("MiniGameType", results.Scene),
                new GameEventParam("MiniGameLevel", results.Level),
                GetSportsmanId(),
                GetSportsmanLevel(results.Careerist),
                GetPlayerLevel(),
                new GameEventParam("ResultPlace", results.Place),
                new GameEventParam("ResultTime", results.Result),
                new GameEventParam("XpReward", results.Xp));
        }

        /// <summary>
        /// Gold balance is read when the signal is handled, so whether it already reflects Cost
        /// depends on when the purchase signal is dispatched.
        /// </summary>
        private void OnCareeristEnergyPurchased(CareeristEnergyPurchasedArgs args)
        {
            Analytics.GameEvent("EnergyPurchase",
                new GameEventParam("Need", args.Need),
                new GameEventParam("Cost", args.Cost),
                GetPlayerLevel(),
                GetCurrentCurrencyBalance(CurrencyType.Gold));
        }

        /// <summary>
        /// Sends the same parameters as OnTrainingProgramSkipped; only the event name separates a
        /// single-exercise skip from a program skip.
        /// </summary>
        private void OnSingleExerciseSkipped(SkipPerformedData data)
        {
            Analytics.GameEvent("SportExerciseSkip",
                new GameEventParam("DurationLeft", data.DurationSecondsLeft),
                new GameEventParam("SkipCost", data.SkipCost),
                GetPlayerLevel(),
                GetCurrentCurrencyBalance(CurrencyType.Gold));
        }

        private void OnTrainingProgramSkipped(SkipPerformedData data)
        {
            Analytics.GameEvent("SportProgramSkip",
                new GameEventParam("DurationLeft", data.DurationSecondsLeft),
                new GameEventParam("SkipCost", data.SkipCost),
                GetPlayerLevel(),
                GetCurrentCurrencyBalance(CurrencyType.Gold));
        }

        /// <summary>
        /// UsedAutorun reports opts.AutoPlay; at start no place or reward exists yet, unlike the
        /// finish event.
        /// </summary>
        private void OnMiniGameStarted(MiniGameOptions opts)
        {
            Analytics.GameEvent("SportEventStart",
                new GameEventParam("MiniGameType", opts.Scene),
                new GameEventParam("MiniGameLevel", opts.Level),
                new GameEventParam("UsedAutorun", opts.AutoPlay),
                GetSportsmanId(),
                GetSportsmanLevel(opts.Careerist),
                GetPlayerLevel());
        }

        /// <summary>
        /// Uses the same event name as OnSportsmanLevelUp; a stat level-up is told apart by its
        /// StatType and StatLevel parameters, and this variant leaves out PlayerLevel.
        /// </summary>
        private void OnCareeristStatLevelUp(CareeristStat stat, Careerist careerist)
        {
            Analytics.GameEvent("SportsmanLevelUp",
                GetSportsmanId(),
                new GameEventParam("StatType", stat.Type),
                new GameEventParam("StatLevel", stat.LeveledValue.Level),
                GetSportsmanLevel(careerist));
        }

        private void OnSportsmanLevelUp(Careerist careerist)
        {
            Analytics.GameEvent("SportsmanLevelUp",
                GetSportsmanId(),
                GetSportsmanLevel(careerist),
                GetPlayerLevel());
        }

        /// <summary>
        /// TotalEnergyCost is the cost of the whole sequence, not of one exercise.
        /// </summary>
        private void OnTrainingSequenceStarted(TrainingSequence seq, Careerist careerist)
        {
            Analytics.GameEvent("SportsmanProgramStart",
                GetSportsmanId(),
                GetSportsmanLevel(careerist),
                new GameEventParam("TotalEnergyCost", seq.EnergyCost));
        }

        /// <summary>
        /// Equipment is reported as exercise.equipment.locNameId and Difficulty as the exercise
        /// tier.
        /// </summary>
        private void OnSingleExerciseStarted(Careerist careerist, Data.Exercise exercise)
        {
            Analytics.GameEvent("SportsmanExerciseStart",
                GetSportsmanId(),
                new GameEventParam("Equipment", exercise.equipment.locNameId),
                new GameEventParam("Difficulty", exercise.tier),
                GetSportsmanLevel(careerist));
        }

        /// <summary>
        /// Null-conditional calls skip any signal that was never injected instead of throwing, so
        /// this can run after an incomplete injection.
        /// </summary>
        protected override void Unsubscribe()
        {
            SingleExerciseStarted?.RemoveListener(OnSingleExerciseStarted);
            TrainingSequenceStarted?.RemoveListener(OnTrainingSequenceStarted);
            CareeristLevelUp?.RemoveListener(OnSportsmanLevelUp);
            CareeristStatLevelUp?.RemoveListener(OnCareeristStatLevelUp);
            StartMiniGame?.RemoveListener(OnMiniGameStarted);
            MiniGameComplete?.RemoveListener(OnMiniGameComplete);
            SingleExerciseSkipped?.RemoveListener(OnSingleExerciseSkipped);
            TrainingProgramSkipped?.RemoveListener(OnTrainingProgramSkipped);
            CareeristEnergyPurchased?.RemoveListener(OnCareeristEnergyPurchased);
        }
    }

    /// <summary>
    /// Signals carrying SkipPerformedData; the router reports the two skip kinds as separate events
    /// with identical parameters.
    /// </summary>
    [StrangelyInstantiated] public class SingleExerciseSkipped : Signal<SkipPerformedData> { }
    [StrangelyInstantiated] public class TrainingProgramSkipped : Signal<SkipPerformedData> { }
    [StrangelyInstantiated] public class CareeristEnergyPurchased : Signal<CareeristEnergyPurchasedArgs> { }

    /// <summary>
    /// Payload for CareeristEnergyPurchased; Need is sent on as a string parameter and Cost as an
    /// int, unchanged.
    /// </summary>
    public class CareeristEnergyPurchasedArgs
    {
        public string Need { get; set; }
        public int Cost { get; set; }
    }
}
