namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    /// <summary>
    /// The overhead icon a tree handler asks for; TreeView shows the prefab registered for it, and
    /// none for NoIcon.
    /// </summary>
    public enum XmasTreeIcon
    {
        NoIcon,
        Simple,
        WithTimer,
        CanGiveGift,
        CanNotGiveGift,
        GiftsReadyToBeCollected,
        GiftsReadyToBeUnpacked,
    }
}
