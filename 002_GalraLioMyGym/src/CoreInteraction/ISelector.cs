namespace GalraLio.MyGym.CoreInteraction{
    /// <summary>
    /// Holds the current selection, at most one per selectable type (see Selector).
    /// </summary>
    public interface ISelector
    {
        bool HasAnythingSelected { get; }

        void Select(ISelectable selectable);
        void Deselect(ISelectable selectable);
        void Deselect(ISelectableType type);
        void DeselectAll();
        T GetSelected<T>() where T : class, ISelectable;
        ISelectable GetSelectedObjectOf(ISelectableType type);
        void AllowSelection();
        void ForbidSelection();
        bool IsSelected(ISelectable selectable);
        bool IsSelected(ISelectableType selectableType);
    }

    /// <summary>
    /// Registers the selectable types a Selector keeps a slot for, each with its null object.
    /// </summary>
    public interface ISelectorConfigurator
    {
        void AddSelectorType(ISelectableType type, ISelectable nullObject = null);
    }
}
