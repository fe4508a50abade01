namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// Text for an amount; contravariant, so a formatter of any amount serves for resources too.
    /// </summary>
    public interface IAmountFormatter<in T>
    {
        string Format(T thing);
    }
}
