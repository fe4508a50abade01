using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data.Sport
{
    /// <summary>
    /// One row of the sport costumes table: the clothes a sportsman type wears on a body part.
    /// </summary>
    public class SportCostume
    {
        public SportsmanType sportsmanType;

        public PersonAppearance.Gender gender;

        public PersonAppearance.BodyPart.PartType bodyPart;

        public int costumeId;
    }
}
