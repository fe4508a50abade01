/*
 * Registers the persons module with the injection contexts. The app-level installer creates the
 * single PersonsConfig, shares it across contexts and hands it to the configurable provider to be
 * filled, then binds the save factory and registers the save model. The game-level installer binds
 * the spawner and the persona manager, and binds the save-loaded signal to its load command. The
 * logic initializer then prepares the manager.
 */
using strange.extensions.command.api;
using strange.extensions.injector.api;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.RemoteConfiguration;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Modules;
using GalraLio.MyGym.Persons;

namespace GallaLin.MyGym.Persons.Config
{
	public class PersonsInstaller : IAddonInstaller
	{
		/// <summary>
		/// Each of these getters builds a new installer object on every access.
		/// </summary>
		public IContextInstaller AppContextInstaller => new AppInstaller();
		public GameContextInstaller GameContextInstaller => new GameInstaller();
		public ILogicComponentInitializer LogicInitializer => new PersonsLogicInitializer();
		public Priority Priority => Priority.VERY_HIGH;
		public string Name => "MyGym.Core.Persons";

		private class AppInstaller : IContextInstaller
		{
			[Inject]
			public IConfigurableProvider ConfigurableProvider { get; set; }

			public void ExecuteAfterBind(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
			{
				AddConfig(injectionBinder);
				injectionBinder.Bind<PersonaSaveDataFactory>().ToSingleton().CrossContext();
				SaveInjector.Register<PersonasSaveModel>();
			}
			
			private void AddConfig(IInjectionBinder injectionBinder)
			{
				var personsConfig = new PersonsConfig();
				injectionBinder.Bind<PersonsConfig>().ToValue(personsConfig).CrossContext();
				// The instance is bound, then injected, then registered with the provider, which
				// fills CostumesConfig from the "costumes" key.
				injectionBinder.injector.Inject(personsConfig);
				injectionBinder.GetInstance<IConfigurableProvider>().AddObjectToConfigure(personsConfig);
			}
		}
		
		private class GameInstaller : GameContextInstaller
		{
			protected override void InstallSharedComponents(IInjectionBinder injectionBinder, ICommandBinder commandBinder)
			{
				injectionBinder.Bind<IPersonaSpawner>().To<PersonaSpawner>().ToSingleton();
				
				injectionBinder.Bind<IPersonaManager>().To<PersonaManager>().ToSingleton();
				injectionBinder.Bind<PersonasSaveLoaded>().ToSingleton();
				// Firing the PersonasSaveLoaded signal runs LoadPersonasFromSaveCommand.
				commandBinder.Bind<PersonasSaveLoaded>().To<LoadPersonasFromSaveCommand>();
			}
		}

		public class PersonsLogicInitializer : ILogicComponentInitializer
		{
			[Inject]
			public IPersonaManager PersonaManager { get; set; }
			/// <summary>
			/// Requires the bound IPersonaManager to be a LogicComponent; any other implementation
			/// throws InvalidCastException on the cast.
			/// </summary>
			public void Prepare()
			{
				((LogicComponent)PersonaManager).Prepare();
			}
		}
	}
}
