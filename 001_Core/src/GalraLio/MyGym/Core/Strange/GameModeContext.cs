/*
 * Builds the dependency graph for the game scene on top of StrangeIoC. It registers services,
 * binds signals to singletons, and attaches command sequences to signals such as scene load, gym
 * switch, restore and purchases. addCoreComponents runs first and swaps in a profiled command
 * binder and a save-snapshot provider for user reports. mapBindings then does the bulk of the
 * work. A Game instance that must already resolve decides whether the full main-mode
 * implementations or the demo and stub versions are bound. The last steps depend on earlier
 * bindings: BindInteractions needs the mode-specific person manager, InstallAddons lets add-ons
 * extend the finished graph, and Configure wires the storage to the tutorial state.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Advertisements.Offerwall.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Commands;
using GalraLio.MyGym.Core.Strange.Commands.Dbg;
using GalraLio.MyGym.Core.Strange.Commands.Game;
using GalraLio.MyGym.Core.Strange.Commands.Game.Person;
using GalraLio.MyGym.Core.Strange.Commands.Profiler;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.imp;
using GalraLio.MyGym.Core.Strange.Commands.Shop;
using GalraLio.MyGym.Core.Strange.Commands.Startup;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Strange.Commands.Technical;
using GalraLio.MyGym.Strange.Commands.Technical.Reloading;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Data.Quests.DailyQuest;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.SportQuest;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Achievements.Facade;
using GalraLio.MyGym.Logic.Common.SkipLogic.Strategies;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Notifications;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Juicer;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest.Facade;
using GalraLio.MyGym.Logic.Quests.Visitor;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Data;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Scenarios;
using GalraLio.MyGym.Logic.Scenarios.CutScenes;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Logic.UserReport.api;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.Modules.Career.MiniGames;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Persons;
using GalraLio.MyGym.Trainers.Idle.Commands;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rewards;
using GalraLio.MyGym.View.Rooms;
using GalraLio.MyGym.View.UI.GlobalView;
using GalraLio.MyGym.View.UI.GlobalView.Zones;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Dialogs;
using GalraLio.MyGym.View.UI.HUD.Repair;

namespace GalraLio.MyGym.Core.Strange
{
    /// <summary>
    /// Context for the game mode. The MANUAL_MAPPING flag passed to the base constructor means
    /// bindings are not mapped on construction; Start must be called on the context before anything
    /// here resolves.
    /// </summary>
    public class GameModeContext : MVCSContext
    {
        /// <summary>
        /// Kept so the same view instance can be bound as the ICoroutineProvider value in
        /// mapBindings.
        /// </summary>
        private readonly GameModeRoot root;

        /// <summary>
        /// Exposes the injection binder to outside code. It stays null until mapBindings has
        /// scanned the annotated classes and assigned it.
        /// </summary>
        public IInjectionBinder Binder { get; private set; }

        public GameModeContext(GameModeRoot view) : base(view, ContextStartupFlags.MANUAL_MAPPING)
        {
            root = view;
        }

        /// <summary>
        /// Strange calls this before mapBindings, so anything resolved eagerly here must already be
        /// bound, for example IUserReporting. The lambdas below resolve their services only when
        /// invoked.
        /// </summary>
        protected override void addCoreComponents()
        {
            // The base call binds the default ICommandBinder, so the replacement must come after
            // it; unbinding first avoids two competing bindings for the same key.
            base.addCoreComponents();      
            injectionBinder.Unbind<ICommandBinder>();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinderProfiled>().ToSingleton();

            // The lambda resolves ISaver and ISaveParser only when a report asks for a save, which
            // is why it can refer to services that mapBindings binds later. It builds a save,
            // converts its Result to JSON and returns the text as UTF-8 bytes.
            injectionBinder.GetInstance<IUserReporting>().SaveProvider = () =>
            {
                var saveData = injectionBinder.GetInstance<ISaver>().CreateSave();
                JObject json = injectionBinder.GetInstance<ISaveParser>().ToJson(saveData.Result);
                return Encoding.UTF8.GetBytes(json.ToString());
            };
        }

        protected override void mapBindings()
        {
            // Namespaces handed to the implicit binder. Annotated classes under these roots get
            // bindings without being listed below.
            var roots = new[] 
            {
                "GalraLio.MyGym.Core.Strange", 
                "GalraLio.MyGym.Data.Leaderboards",
                "GalraLio.MyGym.View.UI.GlobalView.Zones",
                "GalraLio.MyGym.Core.Strange.Signals.Tutorial",
            };

            implicitBinder.ScanForAnnotatedClasses(roots);
            // The window requests with options are the app context's, which its commands dispatch too.
            injectionBinder.Unbind<WindowWithOptionsRequest>();
            // Assigned only after the scan and the unbind above, so outside readers of Binder see
            // the corrected bindings.
            Binder = injectionBinder;

            // This overload binds the per-quest reward modifier factories; the parameterless
            // BindQuests further down binds the quest signals.
            BindQuests(injectionBinder);

            // Binding the signal with no commands still makes it resolvable as a signal instance.
            // BindOfferWallManager depends on that when it subscribes to GameModeContextRemoved.
            commandBinder.Bind<GameModeContextRemoved>();

            injectionBinder.Bind<LogicTutorial>().ToSingleton();
            injectionBinder.Bind<LogicAdvertisements>().ToSingleton();
            injectionBinder.Bind<INewsProvider>().To<NewsProvider>().ToSingleton();
            injectionBinder.Bind<ShoppingProvider>().ToSingleton();
            injectionBinder.Bind<LogicQuests>().ToSingleton();
            injectionBinder.Bind<LogicSportAgency>().ToSingleton();
            injectionBinder.Bind<LogicSportsmen>().ToSingleton();
            injectionBinder.Bind<FacebookBonusListener>().ToSingleton();

            // One InAppPurchasesProcessor serves both keys, so code that asks for the purchase
            // protocol and code that asks for the processor share one object.
            injectionBinder
                .Bind<IShopPurchaseProtocol<InAppItem>>()
                .Bind<InAppPurchasesProcessor>()
                .ToValue(new InAppPurchasesProcessor());

            injectionBinder.Bind<LogicRankAchievements>().ToSingleton();
            injectionBinder.Bind<LogicTrainers>().ToSingleton();
            injectionBinder.Bind<Messaging>().ToSingleton();
            injectionBinder.Bind<TrainerChangedNameSignal>().ToSingleton();
            injectionBinder.Bind<ISaver>().To<Saver>().ToSingleton();
            injectionBinder.Bind<IWallet>().To<Wallet>().ToSingleton();
            injectionBinder.Bind<IAccountFactory>().To<StrangeAccountFactory>().ToSingleton();
            injectionBinder.Bind<IInAppModifierProvider>().To<InAppModifierProvider>().ToSingleton();
            injectionBinder.Bind<IVisualRewarder>().To<VisualRewarder>().ToSingleton();
            injectionBinder.Bind<IRewarder>().To<Rewarder>().ToSingleton();
            injectionBinder.Bind<IRewardDataFactory>().To<RewardDataFactory>().ToSingleton();
            injectionBinder.Bind<IWindowPrefabProvider>().To<WindowPrefabProvider>().ToSingleton();
            // No ToSingleton here, so each injection of ISocialConflictSolver receives a new
            // ManualSocialConflictSolver.
            injectionBinder.Bind<ISocialConflictSolver>().To<ManualSocialConflictSolver>();
            injectionBinder.Bind<ISkipStrategy>().To<DefaultSkipStrategy>().ToSingleton();
            // Named binding: consumers must request SignalScheduler with the name "Game" to get
            // this scheduler.
            injectionBinder.Bind<SignalScheduler>().To<GameSignalsScheduler>().ToSingleton().ToName("Game");

            injectionBinder.Bind<RefreshMessages>().ToSingleton();
            injectionBinder.Bind<SaveRequested>().ToSingleton();
            injectionBinder.Bind<GameStarted>().ToSingleton();
            injectionBinder.Bind<TransactionalSaveRequested>().ToSingleton();
            injectionBinder.Bind<SwitchGlobalViewSignal>().ToSingleton();
            injectionBinder.Bind<IModalDialog>().To<ModalDialog>().ToSingleton();
            injectionBinder.Bind<UsesExerciseSignal>().ToSingleton();

            BindAnalytics();
            BindScenarios();
            BindGameZones();
            BindQuests();
            BindLootboxes();
            BindDestinationConverters();
            injectionBinder.Bind<IRoomFactory>().To<RoomFactory>().ToSingleton();

            injectionBinder.Bind<NewDayStarted>().ToSingleton();
            injectionBinder.Bind<NextDayDetector>().ToSingleton();
            injectionBinder.Bind<GlobalViewData>().To<GlobalViewData>().ToSingleton();
            // Neither RoomActivator binding is a singleton. Each injection, under either key,
            // creates its own RoomActivator, and the two keys do not share an instance.
            injectionBinder.Bind<IRoomActivator>().To<RoomActivator>();
            injectionBinder.Bind<RoomActivator>().To<RoomActivator>();
            // Coroutine work requested through ICoroutineProvider runs on the scene root passed to
            // the constructor.
            injectionBinder.Bind<ICoroutineProvider>().To<GameModeRoot>().ToValue(root);
            // One LogicGuard singleton answers both IPersistentsProvider and LogicGuard.
            injectionBinder.Bind<IPersistentsProvider>().Bind<LogicGuard>().To<LogicGuard>().ToSingleton();
            injectionBinder.Bind<LogicJuiceBar>().ToSingleton();
            injectionBinder.Bind<RepairStepSignal>().ToSingleton();
            injectionBinder.Bind<InitialTutorialsFinished>().ToSingleton();

            // Startup chain for the loaded game scene; InSequence makes each command start only
            // after the previous one finishes. The WaitFrameCommand steps place scene objects,
            // standalone logic and presenters on separate frames, and the game is launched only
            // after all three. The splash is removed only after scene build completion. Legal
            // checks, pending products, offers and the in-app window wait all come before
            // tutorials and news. The profiler log upload is last, so it runs after every other
            // command in this chain.
            commandBinder
                .Bind<GameSceneLoaded>()
                .To<InstantiateSceneObjectsFromModulesCommand>()
                .To<WaitFrameCommand>()
                .To<InitStandaloneLogicComponentsCommand>()
                .To<WaitFrameCommand>()
                .To<InitPresentersCommand>()
                .To<WaitFrameCommand>()
                .To<LaunchGameCommand>()
                .To<InitAdvertisementsCommand>()
                .To<InitOfferWallManagerCommand>()
                .To<TryToStartNetworkSessionCommand>()
                .To<TryUnblockSavesCommand>()
                .To<WaitForSceneBuildCompletionCommand>()
                .To<RemoveSplashAsyncCommand>()
                .To<CheckLegalIssuesCommand>()
                .To<CheckPendingProductCommand>()
                .To<ShowSpecialOffersCommand>()
                .To<WaitForInAppWindowClosedCommand>()
                .To<StartNeededTutorialsCommand>()
                .To<ShowNewsCommand>()
                .To<TryRestoreMiniGameRewardCommand>()
                .To<TryShowIdleTrainerWindowCommand>()
                .To<SendCommandProfilerLogsToAnalytics>()
                .InSequence();

            // When the initial tutorials end, special offers get another chance to show, since the
            // startup chain may have tried while tutorials were still pending.
            commandBinder
                .Bind<InitialTutorialsFinished>()
                .To<ShowSpecialOffersCommand>()
                .InSequence();

            // Switching gyms closes windows and waits two frames before the splash appears. It
            // then loads and checks the other gym, unloads the current scene, enters demo mode and
            // starts loading the main scene again.
            commandBinder
                .Bind<SwitchToAnotherGym>()
                .To<CloseWindowsCommand>()
                .To<WaitFrameCommand>()
                .To<WaitFrameCommand>()
                .To<ShowSplashCommand>()
                .To<LoadAndCheckAnotherGymCommand>()
                .To<UnloadMainSceneCommand>()
                .To<SwitchToDemoModeCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            // Mirrors the gym switch in the other direction: it restores the player's own save,
            // unloads the scene and starts loading it again in main mode.
            commandBinder
                .Bind<RestoreMyGym>()
                .To<ShowSplashCommand>()
                .To<RestoreSaveCommand>()
                .To<UnloadMainSceneCommand>()
                .To<SwitchToMainModeCommand>()
                .To<StartMainSceneLoading>()
                .InSequence();

            commandBinder.Bind<SaveReady>().To<WriteSaveCommand>();
            commandBinder.Bind<RemoveSplash>().To<RemoveSplashCommand>();
            commandBinder.Bind<InAppTransactionSuccessful>().To<OpenIapSuccessfullWindowIfItDoesntExist>();
            // Reloading runs ReloadMyGymCommand, and SignalWrapper then hands off to the
            // RestoreMyGym sequence above, so a reload ends in a full restore and scene reload.
            commandBinder.Bind<ReloadGym>().To<ReloadMyGymCommand>().To<SignalWrapper<RestoreMyGym>>().InSequence();
            commandBinder.Bind<ResetAccount>().To<ResetAccountCommand>();

            BindShopping();
            
            injectionBinder.Bind<IUnlockImageProvider>().To<UnlockImageProvider>().ToSingleton();

            // One EquipmentRegistry singleton is reachable as both IEquipmentSubscription and
            // EquipmentRegistry.
            injectionBinder.Bind<IEquipmentSubscription>().Bind<EquipmentRegistry>().To<EquipmentRegistry>().ToSingleton();
            // Placed after the shopping bindings; it resolves the offer wall manager,
            // GameModeContextRemoved, OfferWallRewarder, Game and LogicTutorial, so those must
            // resolve by this point.
            BindOfferWallManager();

            // Game must already be resolvable, from the scan or elsewhere, because this choice is
            // made while bindings are still being built. Main mode binds real implementations, and
            // the else branch binds demo or stub versions under the same interfaces.
            if(injectionBinder.GetInstance<Game>().IsInMainMode)
            {
                injectionBinder.Bind<SaveScheduler>().ToSingleton();
                injectionBinder.Bind<SportLaneQuestLogic>().ToSingleton();
                injectionBinder.Bind<SportsmanTrainingLogic>().ToSingleton();
                injectionBinder.Bind<LogicNotifications>().ToSingleton();
                // Value bindings with two keys share one instance. For example, the same
                // EquipmentManagerGame answers IEquipmentManager and the estate shop purchase
                // protocol.
                injectionBinder.Bind<SpecialOffersProvider>().Bind<IOffersProvider>().ToValue(new SpecialOffersProvider());
                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerGame());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileGame());
                injectionBinder.Bind<IEquipmentManager>().Bind<IShopPurchaseProtocol<EstateShopItem>>().ToValue(new EquipmentManagerGame());
                injectionBinder.Bind<IRoomManager>().ToValue(new LogicRoomManagerGame());
                injectionBinder.Bind<IUserLegal>().To<UserLegal>().ToSingleton();
                injectionBinder.Bind<IStorage>().To<Storage>().ToSingleton();

                // Level-up flow, bound only in main mode. It runs the level-up window, the rate-us
                // prompt and the offer check, one frame apart. It then waits for any in-app window
                // to close before starting tutorials. In demo mode LevelUpSignal is still bound as
                // a singleton (see BindAnalytics) but triggers no commands.
                commandBinder
                   .Bind<LevelUpSignal>()
                   .To<ShowLevelUpWindowComand>()
                   .To<WaitFrameCommand>()
                   .To<TryShowRateUsWindowCommand>()
                   .To<WaitFrameCommand>()
                   .To<CheckForAvailableOffersCommand>()
                   .To<WaitFrameCommand>()
                   .To<WaitForInAppWindowClosedCommand>()
                   .To<StartNeededTutorialsCommand>()
                   .InSequence();

                // Exercise skipping has a command only in main mode; in demo mode the signal
                // triggers nothing.
                commandBinder.Bind<ExerciseSkipRequested>().To<SkipExerciseCommand>();

            }
            else
            {
                injectionBinder.Bind<IOffersProvider>().To<SpecialOffersEmptyStub>().ToSingleton();
                injectionBinder.Bind<IPersonManager>().Bind<ILogicPersonManager>().ToValue(new LogicPersonManagerDemo());
                injectionBinder.Bind<IPlayerProfileManager>().Bind<ILogicPlayerProfile>().ToValue(new LogicPlayerProfileDemo());
                // Unlike main mode, the demo equipment manager is bound only as IEquipmentManager,
                // so the estate shop purchase protocol has no binding here.
                injectionBinder.Bind<IEquipmentManager>().ToValue(new EquipmentManagerDemo());
                injectionBinder.Bind<IRoomManager>().ToValue(new LogicRoomManagerDemo());
                injectionBinder.Bind<IUserLegal>().To<UserLegalStub>().ToSingleton();
                injectionBinder.Bind<IStorage>().To<StorageStub>().ToSingleton();
            }

            // These three calls stay last. BindInteractions resolves the ILogicPersonManager
            // chosen in the branch above. Add-ons see the complete graph. Configure resolves
            // IStorage, which is also mode-specific.
            BindInteractions();
            InstallAddons();
            Configure();
        }

        /// <summary>
        /// Wires the offer wall manager to this context's lifetime and to the rewarder.
        /// </summary>
        private void BindOfferWallManager()
        {
            var offerWallManager = injectionBinder.GetInstance<Advertisements.Offerwall.api.IOfferWallManager>();

            // AddOnce ties disposal of the manager's extension to the removal of this context, and
            // the listener fires only once.
            injectionBinder.GetInstance<GameModeContextRemoved>().AddOnce(offerWallManager.DisposeExtension);
            offerWallManager.TimeForUpdateBalance = 30;

            OfferWallRewarder rewarder = injectionBinder.GetInstance<OfferWallRewarder>();
            // The guard is evaluated each time it is called, not when it is set. It returns true
            // outside main mode, inside a mini game, or while any tutorial runs. Example: main
            // mode, no mini game, no tutorial gives false || false || false = false.
            rewarder.CollectGuard = () => {
                var game = injectionBinder.GetInstance<Game>();
                var tutorial = injectionBinder.GetInstance<LogicTutorial>();
                return game.IsInMainMode == false || game.IsInMiniGame || tutorial.IsAnyTutorialRunning;
            };
            // The rewarder's handler is passed as the manager's reward modifier, so offer wall
            // rewards flow through OfferWallRewarder.
            offerWallManager.RewardModifierProvider(rewarder.RewardHandler);
        }

        /// <summary>
        /// Runs after every binding and add-on so that the final IStorage and LogicTutorial are the
        /// ones resolved.
        /// </summary>
        private void Configure()
        {
            // Storage asks this callback when it needs to know whether over-cap applies. It
            // returns true exactly while a tutorial is running, checked at call time.
            injectionBinder.GetInstance<IStorage>().OverCapActivator = () => injectionBinder.GetInstance<LogicTutorial>().IsAnyTutorialRunning;
        }

        private void BindLootboxes()
        {
            injectionBinder.Bind<ILootboxGenerator>().To<LootboxGenerator>().ToSingleton();
            injectionBinder.Bind<LootboxEventsRouter>().ToSingleton();
            injectionBinder.Bind<LootboxOpened>().ToSingleton();
        }

        private void BindInteractions()
        {
            // The signal is a singleton, so every listener injected with it shares the same
            // instance.
            injectionBinder.Bind<SelectableSelectionChanged>().ToSingleton();
            var selector = new Selector();
            // The selector is created by hand, so it is injected explicitly to fill its
            // dependencies before the selector type and listener below are added.
            injectionBinder.injector.Inject(selector);
            selector.AddSelectorType(new PersonaSelectionType(), null);
            injectionBinder.Bind<ISelector>().ToValue(selector);

            // The hub shares the selector instance bound above and is bound under both its
            // interface and its concrete type.
            var interactionHub = new InteractionHub { Selector = selector };
            injectionBinder.Bind<IInteractionHubReceiver>().Bind<InteractionHub>().ToValue(interactionHub);

            ILogicPersonManager personManager = injectionBinder.GetInstance<ILogicPersonManager>();
            // Keeps the two selection systems exclusive. Selecting a character in the person
            // manager deselects the persona selection type in the selector. Each handler acts only
            // when its event reports a selection, never on a deselection.
            personManager.CharacterSelectionEvent += delegate(int id, bool selected, bool focus)
            {
                if (selected) { selector.Deselect(new PersonaSelectionType()); }
            };

            // When any selectable in the selector becomes selected, the person manager receives -1
            // through SelectCharacterRequest.
            selector.SelectableSelectionChanged.AddListener((selectable, selected) =>
            {
                if (selected) { personManager.SelectCharacterRequest(-1); }
            });
        }

        private void BindShopping()
        {
            // Shop services and purchase signals. The cashier and ItemBought are singletons, so
            // all users share one instance.
            injectionBinder.Bind<ICashier>().To<Cashier>().ToSingleton();
            injectionBinder.Bind<ItemBought>().ToSingleton();

            // Decor or equipment purchases first run the transfer-to-club command, then attempt
            // the purchase in sequence.
            commandBinder
                .Bind<TryToBuyDecorOrEquipSignal>()
                .To<TransferToClubCommand>()
                .To<TryToBuyItemCommand>()
                .InSequence();

            // Sport equipment purchases first center the camera on the equipment, then attempt the
            // purchase.
            commandBinder
                .Bind<TryToBuySportEquipSignal>()
                .To<CenterCameraOnSportEquip>()
                .To<TryToBuyItemCommand>()
                .InSequence();

            commandBinder.Bind<TryToBuySportResourceSignal>().To<TryToBuySportResourceCommand>();
            commandBinder.Bind<TryToSkipSportResourceSignal>().To<TryToSkipSportResourceCommand>();
            commandBinder.Bind<TryToBuyInAppItem>().To<TryToBuyInAppItemCommand>();
            commandBinder.Bind<TryToBuyInGameOffer>().To<TryToBuySpecialOfferCommand>();
            // SwitchGlobalViewSignal, bound as a singleton in mapBindings, also drives the HUD
            // global view mode through this command.
            commandBinder.Bind<SwitchGlobalViewSignal>().To<SetHudGlobalViewModeCommand>();
            commandBinder.Bind<PurchaseFailed>().To<PurchaseFailedCommand>();
        }

        /// <summary>
        /// Registers one named ZoneInfoProvider singleton per GameZone value. Consumers pick a
        /// provider by requesting ZoneInfoProvider with the zone as the name, and each name gets
        /// its own instance.
        /// </summary>
        private void BindGameZones()
        {
            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<JuiceBarZoneInfoProvider>()
                .ToName(GameZone.JuiceBar)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<GymZoneInfoProvider>()
                .ToName(GameZone.Gym)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<SportAgencyZoneInfoProvider>()
                .ToName(GameZone.SportAgency)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<SportClubZoneInfoProvider>()
                .ToName(GameZone.SportClub)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<StorageZoneInfoProvider>()
                .ToName(GameZone.Storage)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<HqZoneInfoProvider>()
                .ToName(GameZone.HQ)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<FootballStadiumZoneInfoProvider>()
                .ToName(GameZone.FootballField)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<TennisStadiumZoneInfoProvider>()
                .ToName(GameZone.TennisField)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<BeachVolleyballZoneInfoProvider>()
                .ToName(GameZone.BeachVolleyball)
                .ToSingleton();

            injectionBinder
                .Bind<ZoneInfoProvider>()
                .To<MailBoxZoneInfoProvider>()
                .ToName(GameZone.MailBox)
                .ToSingleton();
        }

        /// <summary>
        /// Binds the completed, claimed, seen and time-run-out signals for the visitor, daily,
        /// juice and sport lane quests, sixteen singletons in all. Every injection of the same
        /// closed generic type receives the same instance, so dispatchers and listeners meet on one
        /// signal.
        /// </summary>
        private void BindQuests()
        {
            injectionBinder.Bind<QuestCompleted<VisitorQuestLogic, VisitorQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestCompleted<DailyQuest, DailyQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestCompleted<JuiceQuestLogic, JuiceQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestCompleted<SingleSportLaneQuest, SportLaneQuestData>>().ToSingleton();

            injectionBinder.Bind<QuestClaimed<VisitorQuestLogic, VisitorQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestClaimed<DailyQuest, DailyQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestClaimed<JuiceQuestLogic, JuiceQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestClaimed<SingleSportLaneQuest, SportLaneQuestData>>().ToSingleton();

            injectionBinder.Bind<QuestSeen<VisitorQuestLogic, VisitorQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestSeen<DailyQuest, DailyQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestSeen<JuiceQuestLogic, JuiceQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestSeen<SingleSportLaneQuest, SportLaneQuestData>>().ToSingleton();

            injectionBinder.Bind<QuestTimeRunOut<VisitorQuestLogic, VisitorQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestTimeRunOut<DailyQuest, DailyQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestTimeRunOut<JuiceQuestLogic, JuiceQuestData>>().ToSingleton();
            injectionBinder.Bind<QuestTimeRunOut<SingleSportLaneQuest, SportLaneQuestData>>().ToSingleton();

            injectionBinder.Bind<DailyQuestReplaced>().ToSingleton();
            // The daily quest generator and timeout provider are not singletons; each injection
            // gets a fresh instance.
            injectionBinder.Bind<IDailyQuestGenerator>().To<DailyQuestGenerator>();
            injectionBinder.Bind<IDailyQuestsTimeOutProvider>().To<DailyQuestsTimeOutProvider>();
        }

        private void BindScenarios()
        {
            // A single ResourcesScenarioProvider singleton serves both the tutorial and cut-scene
            // provider interfaces.
            injectionBinder
                .Bind<ITutorialsProvider>()
                .Bind<ICutScenesProvider>()
                .To<ResourcesScenarioProvider>()
                .ToSingleton();

            injectionBinder.Bind<IScenarioRunner>().To<ScenarioRunner>().ToSingleton();
            injectionBinder.Bind<CutScenesDirector>().ToSingleton();
        }

        /// <summary>
        /// Analytics routers and the signals they observe are singletons, so a signal dispatched
        /// anywhere reaches the router that listens to that same instance.
        /// </summary>
        private void BindAnalytics()
        {
            injectionBinder.Bind<SpendingEventsRouter>().ToSingleton();
            injectionBinder.Bind<UserSpentSomething>().ToSingleton();
            injectionBinder.Bind<UserGainedSomething>().ToSingleton();
            injectionBinder.Bind<SocialEventsRouter>().ToSingleton();
            injectionBinder.Bind<FixHelpRequested>().ToSingleton();
            injectionBinder.Bind<FixHelpProvided>().ToSingleton();
            injectionBinder.Bind<FixHelpRequestShared>().ToSingleton();
            injectionBinder.Bind<LevelUpSignal>().ToSingleton();
            injectionBinder.Bind<SpecialOfferStateChanged>().ToSingleton();
        }

        /// <summary>
        /// Binds reward modifier factories as values, one per quest logic type. Visitor, juice and
        /// daily quests each get their own factory; no factory is bound here for the sport lane
        /// quest.
        /// </summary>
        private void BindQuests(IInjectionBinder binder)
        {
            binder.Bind<RewardModifiersFactory<VisitorQuestLogic>>()
                .ToValue(new RewardModifiersFactory<VisitorQuestLogic>());

            binder.Bind<RewardModifiersFactory<JuiceQuestLogic>>()
                .ToValue(new RewardModifiersFactory<JuiceQuestLogic>());

            binder.Bind<RewardModifiersFactory<DailyQuest>>()
                .ToValue(new RewardModifiersFactory<DailyQuest>());
        }

        /// <summary>
        /// Each position getter is bound alongside its factory, and all six bindings are
        /// singletons.
        /// </summary>
        private void BindDestinationConverters()
        {
            injectionBinder.Bind<WorldPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<IWorldPositionGetter>().To<WorldPositionGetter>().ToSingleton();
            injectionBinder.Bind<LookAtPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<ILookAtPositionGetter>().To<LookAtPositionGetter>().ToSingleton();
            injectionBinder.Bind<SpawnPositionGetterFactory>().ToSingleton();
            injectionBinder.Bind<ISpawnPositionGetter>().To<SpawnPositionGetter>().ToSingleton();
        }

        /// <summary>
        /// Add-ons run after all core bindings, so they can read or replace any of them through the
        /// binders they receive.
        /// </summary>
        private void InstallAddons()
        {
            var addons = injectionBinder.GetInstance<GameContextInstallersHolder>().Installers;

            foreach (var addon in addons)
            {
                // Each add-on is injected before ExecuteAfterBind so its own dependencies are set.
                // The try block is per add-on: a failing add-on is logged with its exception, and
                // the loop goes on to the next one.
                try
                {
                    injectionBinder.injector.Inject(addon);
                    addon.ExecuteAfterBind(injectionBinder, commandBinder);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(string.Format(
                        "Error installing {0} addon. Exception details:\r\n{1}", addon, e));
                }
            }
        }
    }
}
