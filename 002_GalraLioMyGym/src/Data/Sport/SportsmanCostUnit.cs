using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// A number of sportsmen of one kind, e.g. those a lane quest still lacks or the player buys.
    /// </summary>
    public struct SportsmanCostUnit
    {
        public SportsmanType sportsmanType;
        public int count;
    }
}
