/*
 * Wraps one CareerEventConfig to answer whether a careerist may enter the event and what each
 * finishing place earns. Entry checks read the careerist's level, stat levels and availability.
 * Rewards pick a lootbox size and an XP factor by place, each scaled by the config's multipliers.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Modules.Career.Events
{
    public class CareerEvent
    {
        private readonly CareerEventConfig config;
        private readonly IPersonaManager personaManager;

        public CareerEvent(CareerEventConfig config, IPersonaManager personaManager)
        {
            this.config = config;
            this.personaManager = personaManager;
        }

        public int EnergyCost => config.EnergyCost;
        public Dictionary<ExerciseType, int> Requirements => config.Requirements;
        public string Id => config.Id;
        public int MinLevel => config.MinLevel;
        public string GameScene => config.MiniGame;
        public string GameLevel => config.MiniGameLevel;
        public int StatsGap => config.StatsGap;

        /// <summary>
        /// Checks run in order and the first failure wins, so an underleveled careerist reports
        /// LowOnLevel even if also busy. Requirements are compared with stat levels, not raw
        /// values.
        /// </summary>
        public ParticipateResult CanTakeParticipant(Careerist careerist)
        {
            if (careerist.ExpLevel.Level < MinLevel) return ParticipateResult.LowOnLevel;
            if (config.Requirements.Any(tuple =>
            {
                var sportsmanStat = careerist.GetStat(tuple.Key);
                return sportsmanStat.LeveledValue.Level < tuple.Value;
            })) return ParticipateResult.LowOnStats;
            if (!careerist.IsAvailable) return ParticipateResult.Busy;
            return ParticipateResult.CanParticipate;
        }

        /// <summary>
        /// Checks only level, across all careerists; stats and busy state are ignored, and an empty
        /// roster gives false.
        /// </summary>
        public bool IsCurrenltyAvailable()
        {
            var availableCareerist = personaManager.GetAll<Careerist>().Any(careerist => careerist.ExpLevel.Level >= MinLevel);
            return availableCareerist;
        }

        /// <summary>
        /// Places 1 to 3 map to big, medium and small lootboxes; any other place returns null, and
        /// no modifier or source is applied.
        /// </summary>
        public Lootbox PrepareLootboxForPlace(ILootboxGenerator generator, int place, bool withMaxPrize = false)
        {
            Lootbox lootbox = null;
            switch (place)
            {
                case 1:
                    lootbox = generator.Create<BigLootbox>(withMaxPrize);
                    break;
                case 2:
                    lootbox = generator.Create<MediumLootbox>(withMaxPrize);
                    break;
                case 3:
                    lootbox = generator.Create<SmallLootbox>(withMaxPrize);
                    break;
            }

            if (lootbox != null)
            {
                lootbox.ApplyModifier(new LootboxCoinsMultiplier(config.CoinsMultiplier));
                lootbox.Source = "Minigame";
            }

            return lootbox;
        }

        /// <summary>
        /// Example with XpMultiplier 5: first place gives 40, second 20, third 10, and any other
        /// place 5.
        /// </summary>
        public int GetXpRewardForPlace(int place)
        {
            var multiplier = 1;
            switch (place)
            {
                case 1:
                    multiplier = 8;
                    break;
                case 2:
                    multiplier = 4;
                    break;
                case 3:
                    multiplier = 2;
                    break;
            }

            return multiplier * config.XpMultiplier;
        }
    }
}
