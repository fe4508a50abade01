/*
 * Builds the app-wide dependency container and startup flow for the game, with nearly every
 * service and signal marked cross-context so child contexts share the same instances. The
 * constructor only records addon installers. The framework then calls addCoreComponents, which
 * swaps in a profiling command binder, and mapBindings, which registers services, wires command
 * sequences and finally installs the addons in priority order. Launch dispatches AppStarted, whose
 * command chain initialises the subsystems and ends in ChooseStartUpTypeCommand. A full reload
 * reaches that same command through a separate sequence. Several factories are also pushed into
 * static fields so code outside injection can reach them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using GallaLin.MyGym.Persons.Config;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Advertisements.Offerwall.api;
using GalraLio.MyGym.Core.Advertisements.Offerwall.impl;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Core.Custom;
using GalraLio.MyGym.Core.Custom.api;
using GalraLio.MyGym.Core.Custom.impl;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Network.Core;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Core.PlatformSpecific;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Strange.Commands.Profiler;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.api;
using GalraLio.MyGym.Core.Strange.Commands.Profiler.imp;
using GalraLio.MyGym.Core.Strange.Commands.Startup;
using GalraLio.MyGym.Core.Strange.Commands.Technical;
using GalraLio.MyGym.Core.Strange.Entities;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.Data.News;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Core.Saves.Conflicts;
using GalraLio.MyGym.Logic.Core.Saves.Converters;
using GalraLio.MyGym.Logic.Core.Saves.Packers;
using GalraLio.MyGym.Logic.Core.Saves.Parsers;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.UserReport.api;
using GalraLio.MyGym.Logic.UserReport.imp;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.Modules.Career;
using GalraLio.MyGym.Modules.WheelOfFortune;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Strange.Commands.Technical;
using GalraLio.MyGym.Strange.Commands.Technical.Reloading;
using GalraLio.MyGym.Trainers;
using GalraLio.MyGym.View.Inputs;
using GalraLio.MyGym.View.UI;
using GalraLio.Utils;
using UnityEngine;
using IAnalytics = GalraLio.MyGym.Core.Analytics.IAnalytics;
using AnalyticsManager = GalraLio.MyGym.Core.Analytics.AnalyticsManager;
using SignalCommandBinder = GalraLio.MyGym.Core.Strange.Commands.Profiler.imp.SignalCommandBinderProfiled;
using ISplash = GalraLio.MyGym.View.UI.ISplash;

namespace GalraLio.MyGym.Core.Strange {
    /// <summary>
    /// Context root of the app; it must be built from the AppRoot view, which it also keeps as the
    /// global coroutine provider.
    /// </summary>
    public class AppContext : MVCSContext {
        /// <summary>
        /// Kept so mapBindings can bind this exact view instance as the "Global"
        /// ICoroutineProvider.
        /// </summary>
        private readonly AppRoot          root;
        /// <summary>
        /// Filled only in the constructor; installers that throw during InstallAddons are removed
        /// from it.
        /// </summary>
        private readonly List<IAddonInstaller> addonInstallers = new List<IAddonInstaller>();

        /// <summary>
        /// Registration order here does not decide install order, because InstallAddons sorts by
        /// Priority; it only breaks ties between equal priorities.
        /// </summary>
        public AppContext( AppRoot view ) : base( view, ContextStartupFlags.MANUAL_MAPPING ) {
            root = view;
            ShouldInstall( new PersonsInstaller() );
            ShouldInstall( new WheelOfFortuneInstaller() );
            ShouldInstall( new CareerInstaller() );
            ShouldInstall( new TrainerInstaller() );
            ShouldInstall( new Modules.Xmas.XmasInstaller() );
        }

        protected override void addCoreComponents() {
            base.addCoreComponents();

            // One TimeObserver object is created here and bound by value, so every context that
            // injects ITimeObserver gets this same instance.
            injectionBinder.Bind<ITimeObserver>().ToValue( new TimeObserver() ).CrossContext();

            injectionBinder.Bind<ICommandProfiler>().To<CommandProfiler>().ToSingleton().CrossContext();

            // The default command binder from the base core components is dropped and replaced, so
            // later ICommandBinder lookups resolve to the profiled signal binder aliased as
            // SignalCommandBinder.
            injectionBinder.Unbind<ICommandBinder>();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
        }

        /// <summary>
        /// Only queues the installer; nothing is bound until InstallAddons runs at the end of
        /// mapBindings.
        /// </summary>
        private void ShouldInstall( IAddonInstaller installer ) { addonInstallers.Add( installer ); }

        /// <summary>
        /// Dispatching after base.Launch means all bindings exist before the AppStarted sequence
        /// starts running commands.
        /// </summary>
        public override void Launch() {
            base.Launch();
            injectionBinder.GetInstance<AppStarted>().Dispatch();
        }

        protected override void mapBindings() {
            var implicits = new[] { "" };
            implicitBinder.ScanForAnnotatedClasses( implicits );
            // Window requests of this context (the save error's support button, the splash's report link) reach the
            // game scene's GUIRoot, which the game mode context injects.
            injectionBinder.Bind<WindowWithOptionsRequest>().ToSingleton().CrossContext();
            //bindings
            BindTime();

            // The reporting instance is fetched again further down to attach the save provider, so
            // it has to stay a singleton for that setting to stick.
            injectionBinder.Bind<IUserReporting>().To<UnityCloudReporting>().ToSingleton().CrossContext();

            injectionBinder.Bind<StartupWatch>().To<StartupWatch>().ToSingleton().CrossContext();
            // Started while bindings are still being made, so the measured startup time includes
            // the rest of mapBindings and the AppStarted sequence.
            injectionBinder.GetInstance<StartupWatch>().Start();
            injectionBinder.Bind<ApplicationPausedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ApplicationFocusSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<NewsUpdated>().ToSingleton().CrossContext();
            injectionBinder.Bind<SocialNetworkStateChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<FollowerChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<GymLiked>().ToSingleton().CrossContext();
            injectionBinder.Bind<FriendsExpired>().ToSingleton().CrossContext();

            injectionBinder.Bind<Constraints>().ToSingleton().CrossContext();
            injectionBinder.Bind<SaveLoaded>().ToSingleton().CrossContext();

            injectionBinder.Bind<GameSceneLoaded>().ToSingleton().CrossContext();
            injectionBinder.Bind<SwitchGameState>().ToSingleton().CrossContext();

            injectionBinder.Bind<UserTouchedScreen>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserTappedOnScreen>().ToSingleton().CrossContext();

            injectionBinder.Bind<LocallySavedData>().ToSingleton().CrossContext();
            injectionBinder.Bind<CancelButtonPressed>().ToSingleton().CrossContext();
            injectionBinder.Bind<SwitchGlobalViewSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<SaveHolder>().ToSingleton().CrossContext();
            injectionBinder.Bind<PerformingLoadingStep>().ToSingleton().CrossContext();
            injectionBinder.Bind<TimerElapsed>().ToSingleton().CrossContext();

            // Bindings without ToSingleton, such as Equipment below, give a new instance on every
            // injection; Equipment is reachable both as itself and as IEquipmentInfo.
            injectionBinder.Bind<IAbTester>().To<FeaturesTester>().ToSingleton().CrossContext();
            injectionBinder.Bind<IResourcesProvider>().To<LocalResourcesProvider>().ToSingleton().CrossContext();
            injectionBinder.Bind<Equipment>().Bind<IEquipmentInfo>().To<Equipment>().CrossContext();

            // Must stay ahead of BindRemoteConfiguration, which resolves AppSettings to pick the
            // config source.
            BindSettings();

            injectionBinder.Bind<LocalNewsProvider>().ToSingleton().CrossContext();

            injectionBinder.Bind<SocialFriendsUpdated>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChangeSaveBehaviour>().ToSingleton().CrossContext();
            injectionBinder.Bind<NetworkStatusChanged>().ToSingleton().CrossContext();
            // One settings object is built once and shared, so every injected serializer uses the
            // same converters and type binder.
            injectionBinder.Bind<JsonSerializerSettings>().ToSingleton().ToValue( PrepareJsonSettings() )
               .CrossContext();
            injectionBinder.Bind<LocalNetworkData>().ToSingleton().CrossContext();
            injectionBinder.Bind<Session>().ToSingleton().CrossContext();
            injectionBinder.Bind<AvatarLoader>().ToSingleton().CrossContext();

            injectionBinder.Bind<SavePipeline>().ToSingleton().CrossContext();
            injectionBinder.Bind<GymOwner>().ToSingleton().CrossContext();
            injectionBinder.Bind<Game>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISocialManager>().To<SocialManager>().ToSingleton().CrossContext();
            // The root view from the constructor is bound by value under the name "Global";
            // consumers must ask for that name to get it.
            injectionBinder.Bind<ICoroutineProvider>().To<AppRoot>().ToValue( root ).ToName( "Global" ).CrossContext();

            // The lambda reads the file only when the reporter invokes it, so it always sends the
            // current save, and File.ReadAllBytes throws at that moment if no save file exists
            // yet.
            injectionBinder.GetInstance<IUserReporting>().SaveProvider =
                () => { return File.ReadAllBytes( Application.persistentDataPath + "/savegame.dat" ); };

            // Not cross-context and named "Global", so only this context can resolve this
            // scheduler by that name.
            injectionBinder.Bind<SignalScheduler>().ToSingleton().ToName( "Global" );
            
            injectionBinder.Bind<IFriendsManager>().To<NetworkFriendsManager>().ToSingleton().CrossContext();
            // Left out of child contexts, unlike most of the services around it.
            injectionBinder.Bind<IConfigurableProvider>().To<ConfigurableProvider>().ToSingleton();
            injectionBinder.Bind<IAnalytics>().To<AnalyticsManager>().ToSingleton().CrossContext();

            injectionBinder.Bind<IOfferWallManager>().To<OfferWallManager<TapjoyOfferWallExtension>>().ToSingleton()
               .CrossContext();
            injectionBinder.Bind<OfferWallRewarder>().To<OfferWallRewarder>().ToSingleton().CrossContext();

            injectionBinder.Bind<TutorialSharedState>().ToSingleton().CrossContext();
            injectionBinder.Bind<ITutorialStateProvider>().Bind<TutorialStateProvider>().To<TutorialStateProvider>()
               .ToSingleton().CrossContext();

            injectionBinder.Bind<RestoreMyGym>().ToSingleton().CrossContext();

            injectionBinder.Bind<QuitFromApp>().ToSingleton().CrossContext();

            injectionBinder.Bind<SwitchToAnotherGym>().ToSingleton().CrossContext();

            // Both factory binders assign static fields, so they must run before any code that
            // creates currencies or storables through those statics.
            BindCurrencyFactory();
            BindStorableFactory();

            BindPlatformSpecificStuff( injectionBinder );
            BindRemoteConfiguration( injectionBinder );

            injectionBinder.Bind<IServerApi>().To<ServerApi>().ToSingleton().CrossContext();
            // One XNetworkCore is constructed here and serves both as itself and as the
            // INetworkStatusChecker.
            injectionBinder.Bind<XNetworkCore>().Bind<INetworkStatusChecker>().To<XNetworkCore>()
               .ToValue( new XNetworkCore() ).ToSingleton().CrossContext();

            // Three save workers share the interface and are told apart by name. Only the "Online"
            // one is a singleton, so "Offline" and "Friend" give a fresh worker per injection.
            injectionBinder.Bind<ISaveIoWorker>().To<LocalSaveWorker>().ToName( "Offline" ).CrossContext();
            injectionBinder.Bind<ISaveIoWorker>().To<ReplyingServerSaveWorker>().ToName( "Online" ).ToSingleton()
               .CrossContext();
            injectionBinder.Bind<ISaveIoWorker>().To<FriendSaveIoWorker>().ToName( "Friend" ).CrossContext();
            injectionBinder.Bind<ISavePacker>().To<SavePacker>().CrossContext();
            injectionBinder.Bind<ISaveConverter>().To<SaveConverter>().CrossContext();
            injectionBinder.Bind<ISaveParser>().To<SaveParser>().CrossContext();

            // The conflict solvers are neither singletons nor cross-context, so each injection in
            // this context builds a new solver.
            injectionBinder.Bind<IAutoConflictSolver>().To<AutoConflictSolver>();
            injectionBinder.Bind<IManualConflictSolver>().To<ManualConflictSolver>();
            injectionBinder.Bind<ISplash>().To<SplashWithTips>().ToSingleton().CrossContext();

            injectionBinder.Bind<ILocalDataSaver>().To<PersistentLocalDataSaver>().ToSingleton().CrossContext();
            injectionBinder.Bind<IConflictView>().To<OverlayConflictView>().ToSingleton().CrossContext();
            injectionBinder.Bind<IModalConfirmWindow>().To<OverlayConfirmWindow>().ToSingleton().CrossContext();
            injectionBinder.Bind<ISocialConflictSolver>().To<ManualSocialConflictSolver>();

            injectionBinder.Bind<ReloadGameCompletely>().CrossContext().ToSingleton();
            injectionBinder.Bind<ReloadGym>().CrossContext().ToSingleton();

            injectionBinder.Bind<ContactSupportRequest>().ToSingleton().CrossContext();

            injectionBinder.Bind<PurchaseFailed>().ToSingleton().CrossContext();
            injectionBinder.Bind<IapStoreInitComplete>().ToSingleton().CrossContext();

            injectionBinder.Bind<InAppTransactionFailed>().ToSingleton().CrossContext();
            injectionBinder.Bind<InAppTransactionSuccessful>().ToSingleton().CrossContext();

            injectionBinder.Bind<ILocalizationDataProvider>().To<DataTablesLocalizationDataProvider>()
               .ToName( "DataTables" ).CrossContext();
            // The initial provider is taken from an object already in the scene rather than
            // constructed, unlike the "DataTables" provider above it.
            injectionBinder.Bind<ILocalizationDataProvider>()
               .To( UnityEngine.Object.FindObjectOfType<InitialLocalizationDataProvider>() ).ToName( "Initial" ).ToSingleton()
               .CrossContext();

            ConfigureModuleRouter();

            // InSequence runs each command only after the previous one completes: the main scene
            // load starts first, then saves are processed or, for a first start, an initial save
            // is prepared.
            commandBinder.Bind<UsualStartupSequence>().To<StartMainSceneLoading>()
               .To<ProcessSavesCommand>()
               .InSequence();

            commandBinder.Bind<InitialStartUpSequence>().To<StartMainSceneLoading>().To<PrepareInitialSaveCommand>()
               .InSequence();

            // The reload path shows the splash, ends the session and unloads the main scene, then
            // re-enters ChooseStartUpTypeCommand, the same command that ends the AppStarted
            // sequence, so a reload repeats the startup decision.
            commandBinder.Bind<ReloadGameCompletely>().To<ShowSplashCommand>().To<LogOutFromSessionCommand>()
               .To<UnloadMainSceneCommand>()
               .To<ChooseStartUpTypeCommand>().InSequence();
            commandBinder.Bind<RemoveSplash>().To<RemoveSplashCommand>();
            commandBinder.Bind<QuitFromApp>().To<QuitCommand>();
            commandBinder.Bind<SetGameObjectActiveStateByTag>().To<SetGameObjectActiveStateByTagCommand>();
            commandBinder.Bind<ContactSupportRequest>().To<ContactSupportCommand>();

            // Runs last so addon installers can see, and rebind, everything registered above.
            InstallAddons();
        }

        /// <summary>
        /// Despite the name, this only wires the AppStarted chain that Launch dispatches. Its order
        /// matters: analytics is initialised before profiler logs are sent to it, and fetched
        /// configs are applied only after fetching and network initialisation have run.
        /// </summary>
        private void ConfigureModuleRouter() {
            commandBinder.Bind<AppStarted>().To<InitLoggingCommand>().To<SetInitialLocalizationCommand>()
               .To<InitAndroidOBBCommand>().To<CheckForCorrectStartCommand>().To<InitializeInAppStoreCommand>()
               .To<ActivateSecondaryInitGameObjectsCommand>().To<DecideQualityCommand>()
               .To<InitializeAnalyticsCommand>().To<SendCommandProfilerLogsToAnalytics>()
               .To<InitConfigsFetchingCommand>().To<CheckDebugSettingsCommand>().To<SetupGlobalComponentsCommand>()
               .To<InitNetworkCommand>().To<ApplyFetchedConfigsCommand>()
               .To<ChooseStartUpTypeCommand>().InSequence();
        }

        private void BindSettings() {
            injectionBinder.Bind<NetworkSettings>().ToSingleton().CrossContext();
            injectionBinder.Bind<DebugSettings>().ToSingleton().CrossContext();
            injectionBinder.Bind<LegalDataProvider>().ToSingleton().CrossContext();
            injectionBinder.Bind<AppSettings>().ToSingleton().CrossContext();
        }

        private void BindTime() {
            // Falls back to RealDateTime when the scene has no DateTimeProvider or when that
            // provider's DateTime is null, so IDateTime is always bound.
            var time = UnityEngine.Object.FindObjectOfType<DateTimeProvider>()?.DateTime ?? new RealDateTime();

            injectionBinder.Bind<IDateTime>().ToValue( time ).CrossContext();
        }

        private void BindCurrencyFactory() {
            injectionBinder.Bind<CurrencyFactory>().CrossContext().ToSingleton();
            // The factory is resolved right after binding so the static field holds the same
            // singleton that injection hands out.
            CurrencyExt.CurrencyFactory = injectionBinder.GetInstance<CurrencyFactory>();
        }

        private void BindStorableFactory() {
            injectionBinder.Bind<StorablesFactory>().CrossContext().ToSingleton();
            Storable.StorablesFactory = injectionBinder.GetInstance<StorablesFactory>();
        }

        private void InstallAddons() {
            // Ordering runs on a copy, so removing a failed installer from addonInstallers does
            // not disturb the loop. OrderByDescending is stable, so priorities 2, 5, 5 install as
            // the two 5s in registration order, then the 2.
            var ordered = addonInstallers.OrderByDescending( installer => installer.Priority ).ToList();

            // The holder is built from the list object before any failing installer is removed.
            injectionBinder.Bind<GameContextInstallersHolder>()
               .ToValue( new GameContextInstallersHolder( addonInstallers ) ).CrossContext();

            foreach ( var addonInstaller in ordered ) {
                var contextInstaller = addonInstaller.AppContextInstaller;

                try {
                    InstallAddon( contextInstaller );
                }
                catch ( Exception e ) {
                    // A failing addon is logged and dropped, and installation continues with the
                    // next one instead of aborting startup.
                    Debug.LogError( $"Error installing {addonInstaller.Name} addon. Exception details:\r\n{e}" );

                    addonInstallers.Remove( addonInstaller );
                }
            }
        }

        private void InstallAddon( IContextInstaller contextInstaller ) {
            // Injection comes first so the installer's injected members are filled before
            // ExecuteAfterBind uses them. An exception from either step reaches the catch in
            // InstallAddons.
            injectionBinder.injector.Inject( contextInstaller );
            contextInstaller.ExecuteAfterBind( injectionBinder, commandBinder );
        }

        private void BindRemoteConfiguration( IInjectionBinder binder ) {
            //bind a single instance of DataTables for Remote configuration
            //Strange seems to not apply [Inject] attrib for Configurable nested props during property filling
            //That's why we need to inject this first.
            binder.Bind<DataTables>().ToValue( DataTables.instance ).CrossContext();
            binder.injector.Inject( DataTables.instance );

            // The conditional operator binds loosest, so this reads (UseRemoteConfig ??
            // !isDebugBuild) ? remote : resources. With no AppSettings instance the left side is
            // null, so a release build then takes FirebaseRemoteConfigWrapper and a debug build
            // takes ResourcesConfigWrapper.
            IConfigServiceWrapper dataProvider = injectionBinder.GetInstance<AppSettings>()?.Data.UseRemoteConfig ?? !UnityEngine.Debug.isDebugBuild
                ? (IConfigServiceWrapper) new FirebaseRemoteConfigWrapper()
                : new ResourcesConfigWrapper();

            ConfigFetcher primaryFetcher = new ConfigFetcher {
                ServiceWrapper = dataProvider,
            };

            // The secondary fetcher always reads from resources, whatever the primary uses.
            ConfigFetcher secondaryFetcher = new ConfigFetcher {
                ServiceWrapper = new ResourcesConfigWrapper(),
            };

            // The applier is given both fetchers, primary and secondary.
            var configApplier = new BackedUpConfigApplier {
                Primary   = primaryFetcher,
                Secondary = secondaryFetcher,
            };

            // The primary fetcher is bound three ways: as IConfigProvider and as the
            // IConfigFetcher named Fb. The resources fetcher is named Local, so when the primary
            // is itself resources-based both names read the same source. None of these are
            // cross-context.
            binder.Bind<IConfigProvider>().ToValue( primaryFetcher );
            binder.Bind<IConfigFetcher>().ToValue( primaryFetcher ).ToName( FetcherOrigin.Fb );
            binder.Bind<IConfigFetcher>().ToValue( secondaryFetcher ).ToName( FetcherOrigin.Local );

            var postProcessorsFactory = new PostProcessorsFactory();
            var propertyFillerFactory = new ConfigPropertyFillerFactory {
                ConfigApplier = configApplier,
                Parser        = new DataProcessing.CSV.Parser(),
            };

            // The filler holds the whole chain: the CSV parser and applier sit inside the property
            // filler factory, and only the filler itself is bound for injection.
            var filler = new ConfigTypeFiller {
                FillerFactory         = propertyFillerFactory,
                PostProcessorsFactory = postProcessorsFactory,
            };

            binder.Bind<ConfigTypeFiller>().ToValue( filler );
        }

        private JsonSerializerSettings PrepareJsonSettings() {
            // AssumeUniversal plus AdjustToUniversal treats zone-less input as UTC and keeps
            // results in UTC. The format writes seven fractional-second digits, and its K suffix
            // comes out as Z for UTC values.
            var dtConverter = new IsoDateTimeConverter {
                DateTimeStyles = DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK",
            };

            // Nulls are not written and unknown JSON members are ignored; Populate fills members
            // missing from the JSON with their DefaultValue. TypeNameHandling.Auto adds a type
            // name only when the runtime type differs from the declared one, and GameTypesBinder
            // maps those names back to types.
            var settings = new JsonSerializerSettings {
                NullValueHandling       = NullValueHandling.Ignore,
                DefaultValueHandling    = DefaultValueHandling.Populate,
                MissingMemberHandling   = MissingMemberHandling.Ignore,
                TypeNameHandling        = TypeNameHandling.Auto,
                TypeNameAssemblyFormat  = FormatterAssemblyStyle.Simple,
                Binder                  = new GameTypesBinder(),
                Culture                 = System.Globalization.CultureInfo.InvariantCulture,
                FloatParseHandling      = FloatParseHandling.Double,
                DateFormatHandling      = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling    = DateTimeZoneHandling.Utc,
            };

            // The ISO converter is added before the other converters; enums are written as their
            // names, and MessageJsonConverter handles message types.
            settings.Converters.Add( dtConverter );
            settings.Converters.Add( new StringEnumConverter() );
            settings.Converters.Add( new MessageJsonConverter() );

            return settings;
        }

        private void BindPlatformSpecificStuff( IInjectionBinder binder ) {
            // AndroidPlatform is used whatever platform the app runs on, and this one object
            // supplies all the key, store and social provider interfaces bound below.
            var platform = new AndroidPlatform();

            binder.Bind<IUnityAdsIdProvider>().Bind<IDevToDevKeysProvider>().Bind<IAppodealKeyProvider>()
               .Bind<IStoreOpener>().Bind<ISocialNetworksProvider>().Bind<IOfferWallKeyProvider>()
               .Bind<Platform>().ToValue(
                    platform ).CrossContext();
            // The in-app store comes from the same platform object and is bound by value, so every
            // context gets this one instance.
            var inAppManager = platform.CreateInAppManager();
            binder.Bind<IIapStore>().ToValue( inAppManager ).CrossContext();
        }
    }
}
