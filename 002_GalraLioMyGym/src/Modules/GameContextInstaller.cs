/*
 * Sets up each addon's game context. ExecuteAfterBind always runs the shared install step first.
 * It then runs exactly one of the main-mode or demo-mode steps, chosen by the Game instance's
 * IsInMainMode flag. Last, it registers a tutorials folder if a subclass supplies one.
 * GameContextInstallersHolder gathers the game-context installers, logic initializers and names
 * from a list of addon installers, dropping any null installers and initializers.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using GalraLio.MyGym.Logic.Core;

namespace GalraLio.MyGym.Modules
{
    public abstract class GameContextInstaller : IContextInstaller
    {
        [Inject] public ITutorialsProvider TutorialsProvider { get; set; }

        protected virtual void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder) {}
        protected virtual void InstallMainModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder) {}
        protected virtual void InstallDemoModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder) {}

        /// <summary>
        /// Null by default, which makes ExecuteAfterBind skip tutorial registration.
        /// </summary>
        protected virtual string TutorialsFolder => null;

        public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            InstallSharedComponents(injectionBinder, commandBinder);
            // The mode is read from whatever Game instance is already bound, so Game must be bound
            // before any game-context installer runs.
            if (injectionBinder.GetInstance<Game>().IsInMainMode)
            {
                InstallMainModeComponents(injectionBinder, commandBinder);
            }
            else
            {
                InstallDemoModeComponents(injectionBinder, commandBinder);
            }
            
            if (TutorialsFolder != null)
            {
                TutorialsProvider.RegisterFolderToSearchForTutorials(TutorialsFolder);
            }
        }
    }

    public class GameContextInstallersHolder
    {
        readonly List<GameContextInstaller> installers;
        readonly List<ILogicComponentInitializer> logicInitializer;

        /// <summary>
        /// Each read returns a new list, so callers cannot change the holder's own lists.
        /// </summary>
        public List<GameContextInstaller> Installers => installers.ToList();
        public List<ILogicComponentInitializer> LogicInitializer => logicInitializer.ToList();
        public List<string> ActiveAddons { get; private set; }

        public GameContextInstallersHolder(List<IAddonInstaller> addons)
        {
            installers = addons.Select(installer => installer.GameContextInstaller).Where(installer => installer != null).ToList();
            logicInitializer = addons.Select(installer => installer.LogicInitializer).Where(installer => installer != null).ToList();
            // Names are kept for every addon, including those whose installer or initializer was
            // null, so ActiveAddons can hold more entries than Installers.
            ActiveAddons = addons.Select(installer => installer.Name).ToList();

        }
    }
}
