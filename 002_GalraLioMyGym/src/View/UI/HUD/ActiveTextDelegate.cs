namespace GalraLio.MyGym.View.UI.HUD
{
    /// <summary>Gives the text an ActiveText shows this frame.</summary>
    public delegate string ActiveTextDelegate();
}
