/*
 * Picks the tree's behaviour for the current moment. It checks event phase, player level and gift
 * state in a fixed order and returns the first handler that matches.
 */
using System.Linq;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Modules.Xmas.Logic;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class MyTreeHandlerProvider : TreeHandlerProvider
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public override TreeHandler GetHandler()
        {
            if (!Timeline.IsEventStarted)
            {
                // The handler receives the configured event start so it can refer to it.
                return new WhenEventIsNotYetStartedHandler(Timeline.Config.StartOfChristmasEvent);
            }

            if (Timeline.IsEventEnded)
            {
                return new WhenEventIsOverHandler();
            }

            // Level is only checked once the event is running, so low-level players still see the
            // not-started and over states.
            if (PlayerProfile.level < XmasConfig.MinLevelToParticipate)
            {
                return new WhenLevelIsTooLow(XmasConfig.MinLevelToParticipate);
            }

            // During the receiving period the handler depends on whether any gifts are available.
            // During unpacking it depends on whether any gifts remain to unpack.
            if (Timeline.ItsTimeToReceiveGifts)
            {
                if (XmasLogic.GetAvailableGifts().Any())
                {
                    return new WhenGiftsAreReadyToBeCollectedHandler();
                }
                return new WhenEventStartedButNoGiftsToCollectHandler();
            }

            if (Timeline.ItsTimeToUnpackGifts)
            {
                if (XmasLogic.PlayerHasSomeGiftsToUnpack)
                {
                    return new WhenGiftsShouldBeUnpackedHandler();
                }
                return new WhenUnpackedAllGiftsHandler();
            }

            // If the event is running but in neither period, this falls back to the over handler.
            return new WhenEventIsOverHandler();
        }
    }
}
