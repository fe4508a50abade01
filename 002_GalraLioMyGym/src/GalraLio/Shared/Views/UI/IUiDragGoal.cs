namespace GalraLio.Shared.Views.UI
{
    /// <summary>
    /// Marks a UI element a draggable can be dropped on; the draggable reports the goal under the
    /// pointer while it is dragged and where it was released.
    /// </summary>
    public interface IUiDragGoal
    {
    }
}
