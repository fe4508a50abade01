/*
 * Signals for the mini-game flow: a start request carrying options, notices for start and
 * completion, and a channel that receives filled or default result records.
 */
using GalraLio.MyGym.Modules.Career.MiniGames.VO;
using strange.extensions.signal.impl;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class StartMiniGame : Signal<MiniGameOptions>
    {
    }

    public class MiniGameComplete : Signal<MiniGameResults>
    {
    }

    public class MiniGameStarted : Signal
    {
    }

    public class SaveMiniGameRewardChannel : Signal<MiniGameResultVO>
    {
    }
}
