using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Modules
{
    /// <summary>
    /// An add-on: what it installs in the app context and in the game context, and the logic it
    /// prepares. Add-ons install in descending Priority.
    /// </summary>
    public interface IAddonInstaller
    {
        IContextInstaller AppContextInstaller { get; }

        GameContextInstaller GameContextInstaller { get; }

        ILogicComponentInitializer LogicInitializer { get; }

        Priority Priority { get; }

        string Name { get; }
    }
}
