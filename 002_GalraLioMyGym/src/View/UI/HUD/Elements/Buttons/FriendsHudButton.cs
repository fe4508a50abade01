/*
 * HUD button that opens the friends list window. It may be enabled only while the friends tutorial
 * sequence is running or after it has finished, so it stays unavailable before that tutorial
 * starts.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class FriendsHudButton : HudWindowOpener
    {
        [Inject]
        public LogicQuests Quests { get; set; }
        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        protected override bool CanBeEnabled => LogicTutorial.IsTutorialRunning<FriendsTutorialSequence>() || LogicTutorial.IsTutorialFinished<FriendsTutorialSequence>();

        public override WindowType Type => new FriendsList();
    }
}
