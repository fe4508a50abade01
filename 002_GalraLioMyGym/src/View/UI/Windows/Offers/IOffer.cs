namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    /// <summary>
    /// An offer the offers window can show; ViewId picks the view that presents it.
    /// </summary>
    public interface IOffer
    {
        string ViewId { get; }
    }
}
