namespace GalraLio.MyGym.CoreInteraction{
    /// <summary>
    /// Key of a selection slot in the Selector: one selection is held per type.
    /// </summary>
    public interface ISelectableType
    {
    }
}
