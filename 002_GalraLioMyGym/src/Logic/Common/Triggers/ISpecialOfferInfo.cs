namespace GalraLio.MyGym.Logic.Common.Triggers
{
    /// <summary>
    /// Marks the definition of a special offer, whose conditions are triggers.
    /// </summary>
    public interface ISpecialOfferInfo
    {
    }
}
