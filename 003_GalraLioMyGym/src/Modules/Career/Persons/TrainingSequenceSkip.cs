/*
 * Paid skip for a whole training sequence. End time and total duration come from the
 * TrainingSequence, and the price from the career config's training-sequence skip settings applied
 * to the seconds left. When the injected strategy reports Skipped, the sequence is sped up, along
 * with the current exercise task if one is set. An analytics signal is then sent with the pre-skip
 * time and the FitBucks price. TrainingSequence must be set before timing members are read.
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
using GalraLio.MyGym.Modules.Career.Persons.Training;
using GalraLio.MyGym.Persons.Tasks;

namespace GalraLio.MyGym.Modules.Career.Persons
{
    /// <summary>
    /// Пропуск тренировки
    /// </summary>
    public class TrainingSequenceSkip : ISkippable, ITimedProcess
    {
        /// <summary>
        /// Стратегия пропуска
        /// </summary>
        [Inject] public ISkipStrategy SkipStrategy { get; set; }

		[Inject] public CareerConfig CareerConfig { get; set; }

		[Inject] public IDateTime DateTime { get; set; }

		[Inject] public TrainingProgramSkipped TrainingProgramSkipped { get; set; }

        /// <summary>
        /// Задача, по которой проводится упражнение
        /// </summary>
        public UseEquipmentPersonTask ExerciseTask { get; set; }

        /// <summary>
        /// EndTime is meaningful only after the sequence's Start has run, since that is where its
        /// end time is set.
        /// </summary>
        public TrainingSequence TrainingSequence { get; set; }

		public DateTime EndTime => TrainingSequence.EndTime;

        public float TotalTime => (float) TrainingSequence.Duration.TotalSeconds;

        /// <summary>
        /// Goes negative once EndTime has passed; for example, 5 seconds late gives -5.
        /// </summary>
        public float TimeLeft => (float) (EndTime - DateTime.UtcNow).TotalSeconds;
        public string SkipContextTag => "TrainingSequenceSkip";
        public SkipMode SkipMode => SkipMode.Full;

        /// <inheritdoc />
        public ISkipSettings SkipSettings => new BalanceDataSkipSettingsForCareerist(CareerConfig.Skips.TrainingSequenceSettings);

        public ItemPrice SkipCost => SkipSettings.CalculateCostForTime(TimeLeft);

        public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
        {
            var result = await SkipStrategy.TrySkipAsync(customSettings ?? SkipSettings, TimeLeft, SkipContextTag);

            if (result == SkipResult.Skipped)
            {
                var timeLeft = TimeLeft;
                var skipCost = SkipCost.FitBucks().Amount;
                TrainingSequence.SpeedUp();
                // ExerciseTask is optional here, unlike in the single-exercise skip; without it,
                // only the sequence is sped up.
                ExerciseTask?.SpeedUpExercise(2f);
                // TimeLeft and SkipCost are taken before SpeedUp has moved EndTime.
                TrainingProgramSkipped.Dispatch(new SkipPerformedData()
                {
                    DurationSecondsLeft = (int)timeLeft,
                    SkipCost = skipCost
                });
            }

            return result;
        }
    }
}
