/*
 * Keeps the player profile's saved state (fit points, Facebook flag, advertisement data,
 * experience and level) and announces changes through property-change notifications and injected
 * signals. Persistence hooks replace the save model on load. OnLoaded or OnLoadSkipped then builds
 * an ExpLevel from the saved experience, fraction and level and subscribes to it, so later
 * experience and level changes are written back into the save data and dispatched. Price helpers
 * compare a price against the wallet and storage. Most spending, reward and experience members are
 * virtual and here do nothing or return false, so BuyCurrenciesForBucks only succeeds when a
 * subclass's SpendMoney does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Events;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.View;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade {
	public abstract class LogicPlayerProfileBase : LogicComponent<IPresentationPlayerProfile, ILogicPlayerProfile>, ILogicPlayerProfile, INotifyPropertyChanged, IPlayerProfileManager, IPersistent<ProfileSaveModel> {
		private LevelUpSignal				_levelUpSignal;
		private LevelLoaded					_levelLoaded;
		private FitPointsUpdated			_fitPointsUpdated;
		private ExperienceChanged			_experienceChanged;
		private IWallet						_wallet;
		private IStorage					_storage;
		private IRewarder					_rewarder;
		private WindowWithOptionsRequest	_windowWithOptionsRequest;

		private ProfileSaveModel _persistentData = new ProfileSaveModel();
		private ExpLevel _expLevel;
		private ExperienceLevels _expLevels;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each injected setter returns early when the same instance is assigned again, so
		/// PropertyChanged fires only on a real replacement.
		/// </summary>
		[Inject]
		public LevelUpSignal LevelUpSignal {
			get { return this._levelUpSignal; }
			set {
				if (Equals(this._levelUpSignal, value)) return;
				this._levelUpSignal = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public LevelLoaded LevelLoaded {
			get { return this._levelLoaded; }
			set {
				if (Equals(this._levelLoaded, value)) return;
				this._levelLoaded = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public FitPointsUpdated FitPointsUpdated {
			get { return this._fitPointsUpdated; }
			set {
				if (Equals(this._fitPointsUpdated, value)) return;
				this._fitPointsUpdated = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public ExperienceChanged ExperienceChanged {
			get { return this._experienceChanged; }
			set {
				if (Equals(this._experienceChanged, value)) return;
				this._experienceChanged = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public IWallet Wallet {
			get { return this._wallet; }
			set {
				if (Equals(this._wallet, value)) return;
				this._wallet = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public IStorage Storage {
			get { return this._storage; }
			set {
				if (Equals(this._storage, value)) return;
				this._storage = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public IRewarder Rewarder {
			// Only the getter is restricted to derived classes; injection still needs the public
			// setter.
			protected get { return this._rewarder; }
			set {
				if (Equals(this._rewarder, value)) return;
				this._rewarder = value;
				this.OnPropertyChanged();
			}
		}

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest {
			private get { return this._windowWithOptionsRequest; }
			set {
				if (Equals(this._windowWithOptionsRequest, value)) return;
				this._windowWithOptionsRequest = value;
				this.OnPropertyChanged();
			}
		}

		public int level {
			// Falls back to 0 until InitExpLevel has created an ExpLevel, which happens only in
			// OnLoaded or OnLoadSkipped.
			get { return this.ExpLevel?.Level ?? 0; }
		}

		public virtual Cost levelUpReward {
			get { return null; }
		}

		protected ExpLevel ExpLevel {
			get { return this._expLevel; }
			set {
				if (Equals(this._expLevel, value)) return;
				this._expLevel = value;
				// level and experience are both read from ExpLevel, so swapping it must also raise
				// change notices for them.
				this.OnPropertyChanged(nameof(this.level));
				this.OnPropertyChanged(nameof(this.experience));
				this.OnPropertyChanged();
			}
		}

		public int experience {
			get { return this.ExpLevel?.Experience ?? 0; }
		}

		public ExperienceLevels expLevels {
			get { return this._expLevels; }
		}

		public int fitPoints {
			// Reads straight from the save model, so replacing persistentData changes this value
			// without going through the setter.
			get { return this.persistentData.data.fitPoints; }
			protected set {
				if (this.fitPoints == value) return;
				this.persistentData.data.fitPoints = value;

				// FitPointsUpdated is dispatched only when the value actually differs, and it must
				// already be injected or this call fails.
				this.FitPointsUpdated.Dispatch(value);
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// The base profile always reports false and discards any assigned value.
		/// </summary>
		public virtual bool alreadyRateUs { get { return false; } set { } }

		public bool wasFBConnected {
			get { return this.persistentData.data.wasConnectToFacebook; }
			set {
				if (this.wasFBConnected == value) return;
				this.persistentData.data.wasConnectToFacebook = value;
				this.OnPropertyChanged();
			}
		}

		public AdvertisementsData adverticementsData {
			get { return this.persistentData.adverticementsData; }
		}

		Priority IPersistent.LoadPriority {
			get { return Priority.Simple; }
		}

		protected ProfileSaveModel persistentData {
			get { return this._persistentData; }
			set {
				if (Equals(this._persistentData, value)) return;
				this._persistentData = value;
				// These properties read from the model, so a new model must raise notices for all
				// of them.
				this.OnPropertyChanged(nameof(this.fitPoints));
				this.OnPropertyChanged(nameof(this.wasFBConnected));
				this.OnPropertyChanged(nameof(this.adverticementsData));
				this.OnPropertyChanged();
			}
		}

		protected override void PreStart() {
			// Gives the model fresh data before any load runs; ExperienceLevels is built from the
			// shared data table.
			this.persistentData.data = new PlayerProfileData();
			this._expLevels = new ExperienceLevels( DataTables.instance.experienceLevels );
			// Subscribed here and removed in CleanUp; CleanUp must run, or the static event keeps
			// this object referenced.
			StorageIsFull.Event += this.OnStorageIsFull;
		}

		protected override void CleanUp() {
			StorageIsFull.Event -= this.OnStorageIsFull;
		}

		#region IPlayerProfileManager interface

		public virtual void AddPriceAsReward( ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false ) {
		}

		public virtual void AddResource( StorableType type, int value, SpendingInfo info, bool force ) {
		}

		public virtual void AddExperience( int exp ) {
		}

		public virtual void AddFitPoints( int points ) {
		}

		public virtual int GetFitPointsCount() {
			return this.fitPoints;
		}

		public virtual bool CanSpend( ItemPrice cost, bool forceFitBucks = false ) {
			return false;
		}

		/// <summary>
		/// Returns only what is missing, or null when nothing is. For example, a price of 100 coins
		/// with 30 in the wallet yields 70 coins. Resources are checked by
		/// Storage.GetResourcesShortage; price.Resources must not repeat a type, since ToDictionary
		/// throws on duplicate keys.
		/// </summary>
		public ItemPrice GetPriceShortage( ItemPrice price ) {
			List<ICurrency> currShortage = new List<ICurrency>();
			foreach (var currency in price.Currencies) {
				var shortage = this.Wallet.GetAmountOf( currency.Type );
				if (shortage < currency.Amount) {
					currShortage.Add( CurrencyExt.Of( currency.Amount - shortage, currency.Type ) );
				}
			}

			var resourceShortage = this.Storage.GetResourcesShortage( price.Resources.ToDictionary( r => r.Type, r => r.Amount ) );

			if (!currShortage.Any() && !resourceShortage.Any()) {
				return null;
			}

			return new ItemPrice() {
				Currencies = currShortage,
				Resources = resourceShortage.Select( pair => new Resource( pair.Key, pair.Value ) ).ToList()
			};
		}

		/// <summary>
		/// Unlike GetPriceShortage, never returns null and keeps every entry, clamping each to what
		/// is held: with 30 coins, a 100-coin price gives 30, while with 150 coins it gives 100.
		/// </summary>
		public ItemPrice GetAvailableAmounts( ItemPrice price ) {
			List<ICurrency> currAmount = new List<ICurrency>();
			var resAmounts = new List<Resource>();
			foreach (var currency in price.Currencies) {
				var amount = this.Wallet.GetAmountOf( currency.Type );
				currAmount.Add( CurrencyExt.Of( Math.Min( amount, currency.Amount ), currency.Type ) );
			}

			foreach (var resource in price.Resources) {
				var amount = this.Storage.GetResourcesCount( resource.Type );
				resAmounts.Add( new Resource( resource.Type, Math.Min( amount, resource.Amount ) ) );
			}

			return new ItemPrice() {
				Currencies = currAmount,
				Resources = resAmounts,
			};
		}

		public virtual bool SpendMoney( ItemPrice price, SpendingInfo info, out int convertedFitBucks, bool spendBucksIfNecessary, bool sendConversionEvent ) {
			convertedFitBucks = 0;
			return false;
		}

		public void BuyCurrenciesForBucks( List<ICurrency> currencies, SpendingInfo info, Action onSuccess, Action onCancel = null) {
			var confirmWithBucks = Object.FindObjectOfType<GUIRoot>().confirmWithBucks;
			// Each currency is converted to FitBucks and the amounts are summed into one FitBucks
			// price.
			var bucksPrice		 = new ItemPrice(
				CurrencyExt.Of<FitBucks>( (from currency in currencies
				 select currency.ToFitBucks().Amount ).Sum() ), 0 );
			confirmWithBucks.OnNeedResources2( new ItemPrice() {
				Currencies = currencies,
			}, bucksPrice.FitBucks().Amount, false, true );
			// Choosing the shop opens the Bank window on coins, logs the analytics event and
			// counts as a cancel for the caller.
			confirmWithBucks.OnOpenShop = () => {
				this.WindowWithOptionsRequest.Dispatch( new Bank(), new BankWindowOptions {
					Currency = CurrencyType.Coins
				} );
				Analytics.DetailedGameEvent( "Bank Open", "From", "PopUp" );
				onCancel?.Invoke();
			};
			confirmWithBucks.OnConfirm = () => {
				// Uses the two-argument overload, which disables the bucks fallback and conversion
				// event. In this base class it always returns false, so only onCancel runs.
				if (this.SpendMoney( bucksPrice, info )) {
					foreach (var currency in currencies) {
						// After payment, each requested currency is granted through the rewarder,
						// tagged "BuyWithBucks", with no effect positions.
						this.Rewarder.GiveReward( new RewardOptions {
							Reward		= new CurrencyReward( currency, new SpendingInfo( info.ItemType, "BuyWithBucks" ), false ),
							Explosion	= OptionalPosition.Empty,
							Particles	= OptionalPosition.Empty,
						} );
					}

					onSuccess.Invoke();
				} else {
					onCancel?.Invoke();
				}
			};
			confirmWithBucks.OnCancel = onCancel;
		}


		public virtual void GiveMultiplierLevelUpReward() {
		}

		public virtual void GiveLevelUpReward() {
		}

		/// <summary>
		/// Convenience overload that discards the converted count and passes false for both the
		/// bucks fallback and the conversion event.
		/// </summary>
		public virtual bool SpendMoney( ItemPrice price, SpendingInfo info ) {
			int x;
			return this.SpendMoney( price, info, out x, false , false );
		}

		public virtual Task<bool> PurchaseInAppTransactionAsync( InAppItem item ) {
			return Task.FromResult( false );
		}

		#endregion


		void IPersistent.InitDefaultData() {	}

		/// <summary>
		/// Replaces the whole model, and the setter raises notices for its derived properties;
		/// always reports success.
		/// </summary>
		bool IPersistent<ProfileSaveModel>.Deserialize( ProfileSaveModel obj ) {
			this.persistentData = obj;
			return true;
		}

		ProfileSaveModel IPersistent<ProfileSaveModel>.Serialize() {
			// Advertisement state lives on the Advertisements singleton, so it is copied into the
			// model just before saving.
			this.persistentData.adverticementsData = Advertisements.instance.data;
			return this.persistentData;
		}

		void IPersistent.OnPreLoad() {
			// Resets the profile data before loading, so fields missing from the save keep fresh
			// defaults.
			this.persistentData.data = new PlayerProfileData();
		}

		public virtual void OnLoaded( bool success ) {
			// Runs whether or not loading succeeded, building the ExpLevel from whatever data the
			// model now holds.
			this.InitExpLevel();
		}

		private void ExpLevelOnLeveledUp( int level ) {
			// The level is stored before anything is dispatched, so listeners that save the
			// profile see the new level.
			this.persistentData.data.level = level;
			this.LevelUpSignal.Dispatch( level );
			this.SendLevelUpEvent();
		}

		private void ExpLevelOnExperienceUpdated( int currentExp, int diff ) {
			// Copies ExpLevel's own totals, including the fractional part, rather than the
			// currentExp argument, so the save matches ExpLevel.
			persistentData.data.experience = ExpLevel.Experience;
			persistentData.data.experienceFract = ExpLevel.ExpFract;
			this.ExperienceChanged.Dispatch( currentExp, diff );
		}

		public virtual void OnPostLoad( TimeSpan timePassedSinceSave, DateTime loadTimeUTC ) {
			// Notification comes first. Ad timers then advance by the offline gap; for example, 90
			// minutes away gives 5400 seconds.
			this.PostLoadNotify();
			this.persistentData.adverticementsData?.SpendTime( ( float )timePassedSinceSave.TotalSeconds );

			(epm as PresentationPlayerProfileGame)?.OnPostLoadEvent();
		}

		private void PostLoadNotify() {
			this.LevelLoaded.Dispatch( this.level );
			// A diff of 0 tells listeners this is a resync of loaded values, not a gain.
			this.ExperienceChanged.Dispatch( this.experience, 0 );
			this.FitPointsUpdated.Dispatch( this.fitPoints );
			PlayerProfileUpdatedEvent.Send();
		}

		public virtual void OnLoadSkipped() {
			// Order matters: PostLoadNotify reads level and experience, which stay 0 until
			// ExpLevel exists.
			this.InitExpLevel();
			this.PostLoadNotify();
		}

		private void InitExpLevel() {
			var data = this.persistentData.data;
			this.ExpLevel = new ExpLevel( 
				data.experience, 
				data.experienceFract, 
				data.level, 
				DataTables.instance.experienceLevels
			);
			// The handlers are attached to the newly created instance, which pushes later changes
			// back into persistentData.
			this.ExpLevel.ExperienceUpdated	+= this.ExpLevelOnExperienceUpdated;
			this.ExpLevel.LeveledUp			+= this.ExpLevelOnLeveledUp;

		}
		/// <summary>
		/// The epm calls here only reach the presentation side when epm has the named type;
		/// otherwise they do nothing.
		/// </summary>
		protected void SendPlayerProfileUpdatedEvent() {
			(epm as PresentationPlayerProfileBase)?.OnPlayerProfileUpdatedEvent();
		}

		protected void SendLevelUpEvent() {
			LevelUpEvent.Send( this.level );
		}

		public void SendNotEnoughMoneyEvent( ItemPrice price, bool useFitbucks ) {
			(epm as PresentationPlayerProfileGame)?.OnNotEnoughMoneyEvent( price, useFitbucks );
		}

		private void OnStorageIsFull( bool showWarningFirst ) {
			(epm as PresentationPlayerProfileBase)?.OnStorageIsFullEvent( showWarningFirst );
		}

		public virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null ) {
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the invoke cannot leave a null handler.
			var handler = this.PropertyChanged;
			if (handler != null) {
				handler.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
	}
}
