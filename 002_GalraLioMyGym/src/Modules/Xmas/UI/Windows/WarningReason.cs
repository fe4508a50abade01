namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    /// <summary>
    /// Why the gift warning window is shown; its view model picks the text from it.
    /// </summary>
    public enum WarningReason
    {
        AlreadyGivenToThisFriend,
        EverythingIsUnpacked,
        NotYetTimeToUnpack,
    }
}
