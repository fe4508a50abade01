/*
 * Registers the career module's bindings in two dependency-injection contexts and prepares its
 * logic at start-up. The app-level installer shares one career config across contexts, registers
 * two window types and adds a careerist serializer to the save-data factory. The game-level
 * installer binds the career center, the career signals, the events router and two command
 * bindings. The logic initializer then prepares the injected career center.
 */
using strange.extensions.injector.api;
using strange.extensions.command.api;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Modules.Career.Events;
using GalraLio.MyGym.Modules.Career.Persons;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Analytics;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Career.Views.UI.Windows;

namespace GalraLio.MyGym.Modules.Career
{
    public class CareerInstaller : IAddonInstaller
    {
        /// <summary>
        /// Each read of these three properties builds a new installer or initializer; none is
        /// cached.
        /// </summary>
        public IContextInstaller AppContextInstaller => new AppInstaller();
        public GameContextInstaller GameContextInstaller => new GameInstaller();
        public ILogicComponentInitializer LogicInitializer => new LogicComponentInitializer();

        /// <summary>
        /// The raw value 100 is cast into the Priority enum even if it matches no named member.
        /// </summary>
        public Logic.Serialization.Priority Priority => (Logic.Serialization.Priority)100;

        public string Name => "Module.Career";

        private class AppInstaller : AppContextInstaller
        {
            [Inject]
            public PersonaSaveDataFactory SaveDataFactory { get; set; }

            protected override void ExecuteAfterBind()
            {
                // The returned config object is the same value bound below, so both getter
                // interfaces resolve to one instance.
                var careerConfig = RegisterObjectToConfigure<CareerConfig>();

                // CrossContext lets child contexts, such as the game context, resolve these
                // getters from the app-level binding.
                InjectionBinder.Bind<IExerciseEnergyCostGetter>().
                    Bind<ICareerEquipConfigGetter>().
                    ToValue(careerConfig)
                    .CrossContext();

                PlayMakerWindowsHelper.Register(
                    PlayMakerWindowType.EventMapWindow, 
                    new EventMapWindowType());
                PlayMakerWindowsHelper.Register(
                    PlayMakerWindowType.CareeristWindow, 
                    new CareeristWindowType());

                // SaveDataFactory is an injected property, so this line relies on injection having
                // run before ExecuteAfterBind.
                SaveDataFactory.RegisterCreator(new CareeristSerializer());
            }
        }

        private class GameInstaller : GameContextInstaller
        {
            protected override string TutorialsFolder => "Tutorials.Career";

            protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
            {
                // Both interfaces map to a single CareerCenter singleton, so every consumer of
                // either interface shares its state.
                injectionBinder.Bind<ICareerCenter>().
                    Bind<ICareerEventProvider>().
                    To<CareerCenter>().ToSingleton();

                // Signals are singletons so that dispatchers and listeners injected in different
                // places share one instance.
                injectionBinder.Bind<TrainingSequenceStarted>().ToSingleton();
                injectionBinder.Bind<TrainingSequenceEnded>().ToSingleton();
                injectionBinder.Bind<SingleExerciseStarted>().ToSingleton();

                injectionBinder.Bind<CareeristStatsChanged>().ToSingleton();
                injectionBinder.Bind<CareeristLevelUp>().ToSingleton();
                injectionBinder.Bind<CareeristUpdate>().ToSingleton();
                injectionBinder.Bind<CareeristReadyToLevelUp>().ToSingleton();
                injectionBinder.Bind<CareeristEnergyPurchased>().ToSingleton();
                injectionBinder.Bind<CareeristStatLevelUp>().ToSingleton();

                injectionBinder.Bind<SingleExerciseSkipped>().ToSingleton();
                injectionBinder.Bind<TrainingProgramSkipped>().ToSingleton();

                injectionBinder.Bind<MiniGameStarted>().ToSingleton();
                injectionBinder.Bind<MiniGameComplete>().ToSingleton();
                injectionBinder.Bind<MiniGameCompleteWithoutRewards>().ToSingleton();

                injectionBinder.Bind<CareerEventsRouter>().ToSingleton();

                // InSequence runs the three commands one after another, so the splash appears
                // before the mini-game and is removed only after it.
                commandBinder.Bind<StartMiniGame>()
                    .To<ShowSplashCommand>()
                    .To<PlayMiniGameCommand>()
                    .To<RemoveSplashCommand>()
                    .InSequence();
                
                commandBinder.Bind<SaveMiniGameRewardChannel>()
                    .To<SaveMiniGameRewardCommand>();
            }
        }

        public class LogicComponentInitializer : ILogicComponentInitializer
        {
            [Inject]
            public ICareerCenter CareerCenter { get; set; }

            [Inject]
            public CareerEventsRouter CareerEventsRouter { get; set; }

            public void Prepare()
            {
                ((LogicComponent)CareerCenter).Prepare();
            }
        }
    }
}
