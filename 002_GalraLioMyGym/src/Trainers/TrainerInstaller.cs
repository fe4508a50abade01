using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Trainers
{
    /// <summary>
    /// Add-on for trainers. The trainer logic, its signal and its windows are bound by the game
    /// context itself; the add-on maps the trainers PlayMaker window id to its window type and
    /// gives the game context the idle-trainer rewarded-video placement that
    /// TryShowIdleTrainerWindowCommand and the idle-trainer window read.
    /// </summary>
    public class TrainerInstaller : IAddonInstaller
    {
        public IContextInstaller AppContextInstaller => new AppInstaller();
        public GameContextInstaller GameContextInstaller => new GameInstaller();
        public ILogicComponentInitializer LogicInitializer => null;
        public Priority Priority => Priority.Simple;
        public string Name => "Module.Trainers";

        private class AppInstaller : IContextInstaller
        {
            public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                PlayMakerWindowsHelper.Register(PlayMakerWindowType.Trainers, new View.UI.WindowTypes.Trainers());
            }
        }

        private class GameInstaller : GameContextInstaller
        {
            /// <summary>
            /// Runs when the game context is built, after the fetched configs were applied. Without
            /// the placement in the config nothing is bound and no idle-trainer window is offered.
            /// </summary>
            protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                var placement = DataTables.instance?.RewardedVideosPlacements?.IdleTrainerReward;
                if (placement != null)
                    injectionBinder.Bind<IdleTrainerReward>().ToValue(placement);
            }
        }
    }
}
