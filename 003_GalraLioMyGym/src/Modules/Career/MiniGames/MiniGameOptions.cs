/*
 * Plain data carriers for one mini-game run: the options passed in when it starts, the results
 * reported when it ends, and a parameterless signal for finishing without rewards.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Modules.Career.Events;
using GalraLio.MyGym.Modules.Career.Persons;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class MiniGameOptions
    {
        public Careerist Careerist { get; set; }
        public CareerEvent Event { get; set; }
        public string Scene { get; set; }
        public string Level { get; set; }
        public bool AutoPlay { get; set; }
        public bool ShowTutorial { get; set; }
        /// <summary>
        /// Pairs of exercise type and a float weight, passed unchanged to the mini-game view's
        /// parameter setup.
        /// </summary>
        public List<(ExerciseType, float)> Suitabilities { get; set; }
    }

    public class MiniGameResults
    {
        public Careerist Careerist { get; set; }
        public string Scene { get; set; }
        public string Level { get; set; }
        public int Place { get; set; }
        /// <summary>
        /// PlayMiniGameCommand sets this to 0 when it reports results.
        /// </summary>
        public int Result { get; set; }
        public int Xp { get; set; }
    }

    public class MiniGameCompleteWithoutRewards : strange.extensions.signal.impl.Signal
    {
    }
}
