namespace GalraLio.MyGym.CoreInteraction{
    /// <summary>
    /// Something the Selector can select: it tells its selection type and is told when it gets or
    /// loses the selection.
    /// </summary>
    public interface ISelectable
    {
        ISelectableType Type { get; }

        void OnChangeSelection(bool isSelectedNow);
    }
}
