using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>Window opened: whether it is modal and whether it hides the overhead UI.</summary>
    public delegate void OnWindowOpened_Delegate(bool isModal, bool hideOverhead);

    /// <summary>Window opened: its type and its view.</summary>
    public delegate void OnWindowOpened_Delegate2(WindowType type, UIBaseView window);

    /// <summary>The window of this type was closed.</summary>
    public delegate void OnWindowClose_Delegate(WindowType type);
}
