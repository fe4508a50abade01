namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>Called by a view every frame while it is shown, to refresh live values (timers).</summary>
    public delegate void OnLiveUpdate_Delegate();
}
