/*
 * Prepares game logic components at startup. Execute initializes LogicGuard and the Facebook bonus
 * listener, then builds a mode-specific initializer command. In main mode it prepares the
 * purchase, offer, shop, wallet, legal, storage and reward services, while the demo-mode one does
 * nothing. Finally each entry of GameContextInstallersHolder.LogicInitializer is injected and
 * prepared in order.
 */
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Legal;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Lootboxes;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logics;
using GalraLio.MyGym.Modules;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitStandaloneLogicComponentsCommand : Command
	{
		[Inject]
		public IInjectionBinder Binder { get; set; }

		[Inject]
		public Logic.Core.Game Game { get; set; }
		
		[Inject]
		public LogicGuard LogicGuard { get; set; }

		[Inject]
		public FacebookBonusListener FacebookBonusListener { get; set; }
		
		[Inject]
		public ISaver Saver { get; set; }
		
		[Inject]
		public GameContextInstallersHolder GameContextInstallersHolder { get; set; }
		
		[Inject]
		public SocialEventsRouter SocialEventsRouter { get; set; }
		
		[Inject]
		public LootboxEventsRouter LootboxEventsRouter { get; set; }

		[Inject]
		public SpendingEventsRouter SpendingEventsRouter { get; set; }
		
		public override void Execute()
		{
			LogicGuard.Init();
			FacebookBonusListener.Initialize();
			// The initializer is created with new, so its properties are filled only by the
			// explicit Inject call that follows. It must run before Execute, or every injected
			// property would still be null.
			Command modeSpecificLogicInitializer = Game.IsInMainMode
				? new MainModeInitializer()
				: (Command) new DemoModeInitializer();
			Binder.injector.Inject(modeSpecificLogicInitializer);
			modeSpecificLogicInitializer.Execute();
            // Each component gets its dependencies injected right before its own Prepare call.
            foreach (var logicComponent in GameContextInstallersHolder.LogicInitializer)
			{
				Binder.injector.Inject(logicComponent);
				logicComponent.Prepare();
			}
		}
	}

	internal class MainModeInitializer : Command
	{
		[Inject]
		public InAppPurchasesProcessor InAppPurchasesProcessor { get; set; }
		
		[Inject]
		public SpecialOffersProvider SpecialOffers { get; set; }
		
		[Inject]
		public SaveScheduler SaveScheduler { get; set; }

		[Inject]
		public ShoppingProvider ShoppingProvider { get; set; }
		
		[Inject]
		public INewsProvider NewsProvider { get; set; }
		
		[Inject]
		public IRewarder Rewarder { get; set; }
		
		[Inject]
		public IWallet Wallet { get; set; }
		
		[Inject]
		public IUserLegal UserLegal { get; set; }

		[Inject]
		public IStorage Storage { get; set; }

		/// <summary>
		/// Runs synchronously inside the parent command's Execute, between the mode check and the
		/// component loop.
		/// </summary>
		public override void Execute()
		{
			InAppPurchasesProcessor.Prepare();
			SpecialOffers.Prepare();
			NewsProvider.Prepare();
			ShoppingProvider.Prepare();
			Wallet.Prepare();
			UserLegal.Prepare();
			Storage.Prepare();
			Rewarder.Prepare();
		}
	}
	
	internal class DemoModeInitializer : Command
	{
		public override void Execute() {}
	}
}
