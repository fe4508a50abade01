/*
 * HQ sign that shows the count of completed but unclaimed rank tasks on a short sign. A click
 * opens the HQ window with no camera move.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Achievements.Facade;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public class HqZoneInfoProvider : ZoneInfoProvider
    {
        [Inject]
        public LogicRankAchievements Achievements { private get; set; }

        public override string Name => "HQ";

        public override bool NeedShortSign => true;

        public override bool ShouldMoveCameraManually => false;

        public override void Refresh()
        {
            // For example, five tasks with two completed and one of those claimed give 1. A count
            // of zero marks the template unavailable.
            var finishedTasks = Achievements.tasks.Count(t => t.completed && !t.claimed);
            var template = new ZoneWithTextTemplate
            {
                IsAvailable = finishedTasks > 0,
                Text = finishedTasks.ToString(),
                Sprite = Icons.GlobalView.GotAchievements
            };
            CurrentTemplate = template;
        }

        public override void OnSignClicked()
        {
            WindowRequestSignal.Dispatch(new WindowTypes.HQ());
        }
    }
}
