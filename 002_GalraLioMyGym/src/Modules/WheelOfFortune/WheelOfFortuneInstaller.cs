using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.WheelOfFortune
{
    /// <summary>
    /// Add-on for the wheel of fortune. The wheel itself (spinning and prizes) is a PlayMaker window
    /// made in the editor: this installer maps its PlayMaker window id to the window type and gives
    /// the game context the wheel's rewarded-video placement, which the window's injectable actions
    /// read (placement id, lowest level, views and reset).
    /// </summary>
    public class WheelOfFortuneInstaller : IAddonInstaller
    {
        public IContextInstaller AppContextInstaller => new AppInstaller();
        public GameContextInstaller GameContextInstaller => new GameInstaller();
        public ILogicComponentInitializer LogicInitializer => null;
        public Priority Priority => Priority.Simple;
        public string Name => "Module.WheelOfFortune";

        private class AppInstaller : IContextInstaller
        {
            public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                PlayMakerWindowsHelper.Register(PlayMakerWindowType.WheelOfFortneView, new WheelOfFortuneWindowType());
            }
        }

        private class GameInstaller : GameContextInstaller
        {
            /// <summary>
            /// Runs when the game context is built, after the fetched configs were applied, so the
            /// placement is the configured one. Without it in the config nothing is bound.
            /// </summary>
            protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                var placement = DataTables.instance?.RewardedVideosPlacements?.WheelOfFortune;
                if (placement != null)
                    injectionBinder.Bind<Data.WheelOfFortune>().ToValue(placement);
            }
        }
    }
}
