using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.View.UI.WindowTypes;
using strange.extensions.command.impl;

namespace GalraLio.MyGym.Trainers.Idle.Commands
{
    /// <summary>
    /// Last step of the game start: in the player's own gym, offers the idle-trainer window when a
    /// hired trainer has a free client slot, the player has reached the placement's level and a
    /// rewarded video for the placement can be shown. Otherwise nothing happens.
    /// </summary>
    public class TryShowIdleTrainerWindowCommand : Command
    {
        [Inject] public Game Game { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicTrainers LogicTrainers { get; set; }
        [Inject] public LogicAdvertisements LogicAdvertisements { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        public override void Execute()
        {
            var placement = DataTables.instance?.RewardedVideosPlacements?.IdleTrainerReward;
            if (placement == null || !Game.IsInMainMode)
                return;
            if (PlayerProfile.level < placement.MinLevel)
                return;
            if (!LogicTrainers.Trainers.Any(trainer => trainer.hasFreeSlot))
                return;
            if (!LogicAdvertisements.IsRewardedVideoAvailable(placement.PlacementStr))
                return;

            WindowWithOptionsRequest.Dispatch(new IdleTrainerWindowType(), null);
        }
    }
}
