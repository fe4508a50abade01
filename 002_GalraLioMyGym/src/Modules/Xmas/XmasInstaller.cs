/*
 * Wires the Xmas addon into the app and game contexts. XmasInstaller keeps a single app-context
 * installer, but its game-context installer and logic initializer properties return new objects on
 * every read. The app-context installer binds, cross-context, a timeline that has no config yet,
 * the server API, the tutorial shared state and the Xmas config, and it adds three Xmas
 * currencies. Later, the game-context installer gives the timeline its config from XmasConfig,
 * registers the shop and the quest reward modifiers, and picks a tree handler provider based on
 * the game mode. The logic initializer then prepares the Xmas logic component.
 */
using System;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Modules.Xmas.Network;
using GalraLio.MyGym.Modules.Xmas.Quests;
using GalraLio.MyGym.Modules.Xmas.Santa;
using GalraLio.MyGym.Modules.Xmas.Shop;
using GalraLio.MyGym.Modules.Xmas.Tree;
using strange.extensions.command.api;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Modules.Xmas
{
    public class XmasInstaller : IAddonInstaller
    {
        /// <summary>
        /// Created once per XmasInstaller, so every read of AppContextInstaller returns this same
        /// object.
        /// </summary>
        readonly XmasAppContextInstaller appContext = new XmasAppContextInstaller();

        public IContextInstaller AppContextInstaller
        {
            get { return appContext; }
        }
        public GameContextInstaller GameContextInstaller
        {
            // A new instance on each read; GameContextInstallersHolder reads it once when it is
            // built.
            get { return new XmasGameContextInstaller(); }
        }
        public ILogicComponentInitializer LogicInitializer
        {
            get { return new XmasLogicInitializer(); }
        }
        public Priority Priority => Priority.Simple;

        /// <summary>
        /// This is the value that GameContextInstallersHolder lists in ActiveAddons.
        /// </summary>
        public string Name => "Addons.Xmas";
    }

    public class XmasAppContextInstaller : IContextInstaller
    {
        [Inject] public CurrencyFactory CurrencyFactory { get; set; }
        [Inject] public IDateTime DateTime { get; set; }
        [Inject] public GalraLio.MyGym.Data.RemoteConfiguration.IConfigurableProvider ConfigurableProvider { get; set; }

        public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            // The timeline starts without a config. XmasGameContextInstaller assigns
            // Config.Timeline to it in InstallSharedComponents, and its time checks need that
            // config.
            var xmasTimeline = new XmasTimeline(null) {DateTime = DateTime};
            injectionBinder.Bind<XmasTimeline>().ToValue(xmasTimeline).CrossContext();
            injectionBinder.Bind<IXmasServerApi>().To<XmasServerApi>().CrossContext();
            injectionBinder.Bind<Tutorial.XMasTutorialSharedState>().To<Tutorial.XMasTutorialSharedState>().CrossContext();

            // AddCurrencies runs first, so the three Xmas currency types are already in
            // CurrencyFactory when the config is handed to the provider.
            AddCurrencies();
            AddXmasConfig(injectionBinder);
        }

        /// <summary>
        /// Follows the same steps as AppContextInstaller.RegisterObjectToConfigure. Injecting the
        /// config before it is registered gives it the CurrencyFactory that its price
        /// post-processing uses.
        /// </summary>
        private void AddXmasConfig(IInjectionBinder injectionBinder)
        {
            var xmasConfig = new XmasConfig();
            injectionBinder.Bind<XmasConfig>().ToValue(xmasConfig).CrossContext();
            injectionBinder.injector.Inject(xmasConfig, false);

            ConfigurableProvider.AddObjectToConfigure(xmasConfig);
        }

        private void AddCurrencies()
        {
            CurrencyFactory.Add(CurrencyType.Xmas18Toys, Currency<Currencies.Toys>.Create);
            CurrencyFactory.Add(CurrencyType.Xmas18Candies, Currency<Currencies.Candies>.Create);
            CurrencyFactory.Add(CurrencyType.Xmas18Snowflakes, Currency<Currencies.Snowflakes>.Create);
        }

    }

    public class XmasGameContextInstaller : GameContextInstaller
    {
        protected override string TutorialsFolder
        {
            get
            {
                return "Scenarios/Tutorials/Xmas";
            }
        }

        [Inject] public ShoppingProvider ShoppingProvider { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public XmasConfig Config { get; set; }
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public RewardModifiersFactory<VisitorQuestLogic> VisitorRewardModifiersFactory { get; set; }
        [Inject] public RewardModifiersFactory<GalraLio.MyGym.Logic.Quests.Juicer.JuiceQuestLogic> JuiceRewardModifiersFactory { get; set; }
        [Inject] public RewardModifiersFactory<GalraLio.MyGym.Logic.Quests.DailyQuest.DailyQuest> DailyQuestRewardModifiersFactory { get; set; }

        private void AddRewardModifiers(XmasTimeline xmasTimeline)
        {
            VisitorRewardModifiersFactory.AddModifier(new VisitorQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            JuiceRewardModifiersFactory.AddModifier(new JuiceQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
            DailyQuestRewardModifiersFactory.AddModifier(new DailyQuestRewardXmasModifier(xmasTimeline, Config, PlayerProfile));
        }

        protected override void InstallSharedComponents(IInjectionBinder injectionBinder,
            ICommandBinder commandBinder)
        {
            ShoppingProvider.RegisterShop(new XmasShop());
            // Completes the timeline bound in the app context. Every time check reads Config, so
            // this assignment must come before any of them.
            Timeline.Config = Config.Timeline;
            injectionBinder.Bind<IXmasLogic>().To<XmasLogic>().ToSingleton();
            // Each quest kind (visitor, juice and daily quest) gets its own modifier, built from
            // the same timeline, config and player profile.
            AddRewardModifiers(Timeline);
            injectionBinder.Bind<SantaAppearanceCondition>().ToSingleton();
            injectionBinder.Bind<GiftRemoved>().ToSingleton();
            injectionBinder.Bind<GiftAdded>().ToSingleton();
        }

        /// <summary>
        /// This binds TreeHandlerProvider to MyTreeHandlerProvider; the demo-mode override binds
        /// FriendTreeHandlerProvider. The base class calls only one of the two.
        /// </summary>
        protected override void InstallMainModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            injectionBinder.Bind<TreeHandlerProvider>().To<MyTreeHandlerProvider>().ToSingleton();
        }

        protected override void InstallDemoModeComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
        {
            injectionBinder.Bind<TreeHandlerProvider>().To<FriendTreeHandlerProvider>().ToSingleton();
        }
    }

    public class XmasLogicInitializer : ILogicComponentInitializer
    {
        [Inject] public IXmasLogic Xmas { get; set; }
        [Inject] public XmasTimeline Timeline { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Core.Game Game { get; set; }
        [Inject] public GalraLio.MyGym.Logic.Tutorial.LogicTutorial LogicTutorial { get; set; }

        /// <summary>
        /// The injected IXmasLogic is cast to LogicComponent to reach Prepare, so the bound
        /// XmasLogic has to be a LogicComponent.
        /// </summary>
        public void Prepare()
        {
            ((LogicComponent) Xmas).Prepare();

            AddTutorials();
        }

        void AddTutorials()
        {
        }
    }
}
