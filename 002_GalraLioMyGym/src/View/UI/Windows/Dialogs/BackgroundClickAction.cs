namespace GalraLio.MyGym.View.UI.Windows.Dialogs
{
    /// <summary>
    /// What a click on the background around a modal dialog does: nothing (the background does not
    /// block), or answer as the OK or the Cancel button would.
    /// </summary>
    public enum BackgroundClickAction
    {
        None,
        Ok,
        Cancel,
    }
}
