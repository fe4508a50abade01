namespace GalraLio.MyGym.Modules
{
    /// <summary>
    /// Prepares an add-on's logic components when the game logic is built.
    /// </summary>
    public interface ILogicComponentInitializer
    {
        void Prepare();
    }
}
