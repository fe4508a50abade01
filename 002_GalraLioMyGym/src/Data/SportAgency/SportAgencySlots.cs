using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.SportAgency
{
    /// <summary>
    /// Makes a person name for the gender, unique among the gym's persons when asked.
    /// </summary>
    public delegate string GenerateRandomName(PersonAppearance.Gender gender, bool unique);

    /// <summary>
    /// A slot where the player sells one of the gym's sportsmen: Locked and BuyMore slots must be
    /// unlocked first; an Empty (or freshly Open) slot takes a sportsman (Sell); the sale then
    /// runs on its timer until it is complete and can be claimed.
    /// </summary>
    public class SportAgencySellSlot
    {
        public enum State { Locked, BuyMore, Open, Empty, Sell }

        /// <summary>
        /// How long a sale takes.
        /// </summary>
        public static float sellDurationSeconds = 3600f;

        public State state = State.Empty;
        public int sportsmanId = PersonData.InvalidId;
        public SportsmanType sportsmanType = SportsmanType.NONE;
        public string name;
        public TimerFloat timer;
        public bool complete;

        public bool isFree => state == State.Empty || state == State.Open;

        public void Unlock()
        {
            if (state == State.Locked || state == State.BuyMore)
                state = State.Empty;
        }

        /// <summary>
        /// Starts the sale of the sportsman put in this slot.
        /// </summary>
        public void Sell()
        {
            if (state != State.Sell)
                return;
            complete = false;
            timer = new TimerFloat(sellDurationSeconds);
        }

        public void Empty()
        {
            state = State.Empty;
            sportsmanId = PersonData.InvalidId;
            sportsmanType = SportsmanType.NONE;
            name = null;
            timer = null;
            complete = false;
        }
    }

    /// <summary>
    /// A sportsman on offer in the agency: its grade, look, name and price.
    /// </summary>
    public class SportAgencyBuySlot
    {
        public SportsmanType type;
        public PersonAppearance.Gender gender;
        public string name;
        public Cost cost;
        public bool isSold;
    }
}
