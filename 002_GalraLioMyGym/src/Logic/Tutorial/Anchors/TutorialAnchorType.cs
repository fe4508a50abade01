namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    /// <summary>
    /// The kind of UI element a TutorialAnchor marks. Anchors and the steps that look for them get
    /// their value in the editor assets; the code names none of the kinds.
    /// </summary>
    public enum TutorialAnchorType
    {
        None = 0,
    }
}
