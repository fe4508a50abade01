/*
 * Decides whether Santa should be visible. The player must meet the minimum level, the timeline
 * must be in its tree-and-Santa period, and a TreeView must exist in the scene.
 */
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Modules.Xmas.Tree;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Santa
{
    [UsedImplicitly]
    public class SantaAppearanceCondition
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public XmasTimeline Timeline { get; set; }

        [Inject]
        public XmasConfig Config { get; set; }

        public bool IsTrue
        {
            get
            {
                // Evaluated fresh on each read; the scene search runs only if the two cheaper
                // checks pass.
                return PlayerProfile.level >= Config.MinLevelToParticipate
                        && Timeline.ItsTimeToShowXmasTreeAndSanta
                        && Object.FindObjectOfType<TreeView>() != null;
            }
        }
    }
}
