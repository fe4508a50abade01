/*
 * Paid skip for a single manual exercise. Timing comes from the attached UseEquipmentPersonTask,
 * and the price from the career config's single-exercise skip settings applied to the seconds
 * left. TrySkipAsync hands the settings and remaining time to the injected skip strategy. Only
 * when the result is Skipped does it shorten the task and dispatch an analytics signal with the
 * remaining seconds and the FitBucks price. ExerciseTask must be set before any timing member is
 * read.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Modules.Career.Analytics;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Persons.Tasks;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    /// <summary>
    /// Пропуск тренировки
    /// </summary>
    public class GymExerciseManualTrainingSkip : ISkippable, ITimedProcess
    {
        /// <summary>
        /// Сигнал аналитики о пропуске упражнения
        /// </summary>
        [Inject] public SingleExerciseSkipped SingleExerciseSkipped { get; set; }
        
        /// <summary>
        /// Стратегия пропуска
        /// </summary>
        [Inject] public ISkipStrategy SkipStrategy { get; set; }

        /// <summary>
        /// Время
        /// </summary>
        [Inject] public IDateTime DateTime { get; set; }

        /// <summary>
        /// Source of the skip settings; SkipSettings builds a new settings object from it on every
        /// read.
        /// </summary>
        [Inject] public CareerConfig CareerConfig { get; set; }

        /// <summary>
        /// Задача, по которой проводится упражнение
        /// </summary>
        public UseEquipmentPersonTask ExerciseTask { get; set; }

        /// <inheritdoc />
        public DateTime EndTime => ExerciseTask.EndTime;

        /// <inheritdoc />
        public float TotalTime => (float) ExerciseTask.Duration.TotalSeconds;

        /// <inheritdoc />
        public float TimeLeft => (float) (EndTime - DateTime.UtcNow).TotalSeconds;
        
        /// <inheritdoc />
        public string SkipContextTag => "ManualTrainingSkip";
        
        /// <inheritdoc />
        public SkipMode SkipMode => SkipMode.Full;
        
        /// <inheritdoc />
        public ISkipSettings SkipSettings => new BalanceDataSkipSettingsForCareerist(CareerConfig.Skips.SingleExerciseSettings);

        /// <inheritdoc />
        public ItemPrice SkipCost => SkipSettings.CalculateCostForTime(TimeLeft);
        
        /// <inheritdoc />
        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            // Custom settings, when given, replace the config settings only for this strategy
            // call; the SkipCost reported afterwards still uses the config settings.
            var result = await SkipStrategy.TrySkipAsync(customSettings ?? SkipSettings, TimeLeft, SkipContextTag);

            if (result == SkipResult.Skipped)
            {
                var timeLeft = TimeLeft;
                // Only the FitBucks part of the price goes into the analytics data.
                var skipCost = SkipCost.FitBucks().Amount;
                ExerciseTask.SpeedUpExercise(2f);
                // TimeLeft and SkipCost are taken before SpeedUpExercise has moved EndTime.
                SingleExerciseSkipped.Dispatch(new SkipPerformedData()
                {
                    DurationSecondsLeft = (int)timeLeft,
                    SkipCost = skipCost
                });
            }

            // Any result other than Skipped is returned with the task left untouched.
            return result;
        }
    }
}
