/*
 * Holds the seconds still left and the cost charged when a skip is performed.
 */
namespace GalraLio.MyGym.Logic.Common.SkipLogic
{
    public struct SkipPerformedData
    {
        public int DurationSecondsLeft { get; set; }

        public int SkipCost { get; set; }
    }
}
