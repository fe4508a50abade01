using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Manager
{
    /// <summary>
    /// Cooldown between two quest lines: the next line is drawn at its start and shown once the
    /// timer has run out (or been skipped). A restored cooldown keeps its timer and its line.
    /// </summary>
    public class LaneQuestManagerCooldownState : LaneQuestManagerState
    {
        /// <summary>
        /// The tree has no balance value for the wait, so it is fixed here.
        /// </summary>
        private const float CooldownSeconds = 4 * 60 * 60;

        [Inject] public ISkipStrategy SkipStrategy { get; set; }

        private CooldownSkippable skippable;

        public override string DebugStateName => "Cooldown";

        public override ISkippable Skippable => skippable;

        public override void Start(LaneQuestSaveModel oldData)
        {
            if (oldData != null && oldData.questState == LaneQuestState.WaitForNewQuests && oldData.questStateTimer != null)
            {
                persistentData = oldData;
            }
            else
            {
                var objectives = GenerateObjectives();
                persistentData = new LaneQuestSaveModel
                {
                    firstEnter = oldData?.firstEnter ?? true,
                    isLastProgressAccumulationFailed = oldData?.isLastProgressAccumulationFailed ?? false,
                    questState = LaneQuestState.WaitForNewQuests,
                    questStateTimer = new TimerFloat(CooldownSeconds),
                    objectiveDatas = objectives.Select(o => o.ToArray()).ToArray(),
                    questDatas = objectives.Select((o, i) =>
                    {
                        var data = GenerateQuestDataFromObjectives(o);
                        data.questTypeId = QuestTypeIds[i];
                        return data;
                    }).ToArray(),
                };
            }

            LoadQuestFromPersistent();
            skippable = new CooldownSkippable(this);
            StartCoroutine(StateTimer());
            base.Start(oldData);
        }

        public override void Release()
        {
            StopAllCoroutines();
            skippable = null;
        }

        /// <summary>
        /// One quest per event kind, as many as there are sportsman kinds in the tables (at most
        /// five); quest i asks for i + 1 sportsmen of a kind drawn at random.
        /// </summary>
        private List<List<SportObjectiveData>> GenerateObjectives()
        {
            var kinds = DataTables.instance.sportsmen?.Keys.ToList() ?? new List<SportsmanType>();
            var questsCount = Math.Max(1, Math.Min(QuestTypeIds.Length, kinds.Count));
            var result = new List<List<SportObjectiveData>>();
            for (var i = 0; i < questsCount; i++)
            {
                result.Add(new List<SportObjectiveData>
                {
                    new SportObjectiveData
                    {
                        sportsmanType = kinds.Count > 0 ? kinds[UnityEngine.Random.Range(0, kinds.Count)] : default(SportsmanType),
                        iterationsGoal = i + 1,
                    },
                });
            }
            return result;
        }

        private IEnumerator StateTimer()
        {
            while (persistentData.questStateTimer != null && persistentData.questStateTimer.SecondsToFinish > 0f)
                yield return null;

            onStateCompleted.Invoke();
        }

        /// <summary>
        /// The cooldown timer as a skippable process, priced by the lane quest cooldown settings.
        /// </summary>
        private class CooldownSkippable : ISkippable
        {
            private readonly LaneQuestManagerCooldownState state;

            public CooldownSkippable(LaneQuestManagerCooldownState state)
            {
                this.state = state;
            }

            private TimerFloat Timer => state.persistentData?.questStateTimer;

            public DateTime EndTime => DateTime.UtcNow + TimeSpan.FromSeconds(TimeLeft);
            public float TotalTime => Timer?.SecondsTotal ?? 0f;
            public float TimeLeft => Timer?.SecondsToFinish ?? 0f;
            public string SkipContextTag => "LaneQuestCooldown";
            public ISkipSettings SkipSettings => state.SportLaneQuestLogic.CooldownSkipSettings;
            public SkipMode SkipMode => state.SkipStrategy.GetSkipMode(SkipSettings, TimeLeft);
            public ItemPrice SkipCost => state.SkipStrategy.GetSkipCost(SkipSettings, TimeLeft);

            public async Task<SkipResult> TrySkipAsync(ISkipSettings customSettings = null)
            {
                var settings = customSettings ?? SkipSettings;
                var timeLeft = TimeLeft;
                var result = await state.SkipStrategy.TrySkipAsync(settings, timeLeft, SkipContextTag);
                if (result == SkipResult.Skipped)
                {
                    Timer?.FastForward(timeLeft);
                }
                else if (result == SkipResult.TimeReduced || result == SkipResult.GenericBooster)
                {
                    Timer?.FastForward(settings.SkipRatio * timeLeft);
                }
                return result;
            }
        }
    }
}
