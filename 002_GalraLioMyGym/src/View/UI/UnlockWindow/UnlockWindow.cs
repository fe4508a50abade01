/*
 * Shows a room unlock offer as a data-bound window. The window hands the options' unlock data and
 * callback to its view model both when first opened and when its options are updated. The view
 * model copies the title, message and price fields into bound properties that notify only on real
 * changes. It also builds a price view whose formatters color the player's stock against the cost,
 * and loads a background image for the room. Timer-type data switches it into waiting mode with a
 * countdown and an empty price, and the unlock button passes the room to the stored callback.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.UnlockWindow
{
    public class UnlockWindow : UpdateableWindow<UnlockWindowViewModel, UnlockWindowOptions>
    {
		public override WindowType Type => new WindowTypes.Unlock();

        protected override UnlockWindowOptions DefaultOptions =>
            new UnlockWindowOptions
            {
                GymUnlockViewData = null
            };

        protected override void ParseOptions(UnlockWindowOptions opts)
        {
            ViewModel.SetData(opts.GymUnlockViewData, opts.OnUnlockPressed);   
        }

        protected override void ParseUpdatedOptions(UnlockWindowOptions options)
        {
            ViewModel.SetData(options.GymUnlockViewData, options.OnUnlockPressed);
        }
    }

    public class UnlockWindowOptions : IWindowOptions
    {
        public GymUnlockViewData GymUnlockViewData { get; set; }
        /// <summary>
        /// Receives the room to unlock; OnUnlockClick starts it but does not await the returned
        /// task or read its result.
        /// </summary>
        public System.Func<RoomType, System.Threading.Tasks.Task<bool>> OnUnlockPressed { get; set; }
    }

    [Binding]
    public class UnlockWindowViewModel : WindowViewModel
    {
	    #region Injections

	    [Inject]
	    public ILogicPlayerProfile LogicPlayerProfile { get; set; }
	    [Inject]
	    public Logic.Player.Wallet.IWallet Wallet { get; set; }
		[Inject]
		public Logic.Storables.IStorage Storage { get; set; }
		[Inject]
		public IDateTime DateTime { get; set; }
	    [Inject]
	    public IUnlockImageProvider UnlockImageProvider { get; set; }

	    #endregion

		#region View Bindings

		[Binding]
	    public ItemPriceViewModel PriceOfUnlock
	    {
		    get { return priceOfUnlock; }
		    set
		    {
			    if (Equals(priceOfUnlock, value))
				    return;

			    priceOfUnlock = value;
			    OnPropertyChanged();
		    }
	    }

	    /// <summary>
	    /// False whenever Data is null, because the null-conditional comparison then compares null
	    /// with Timer.
	    /// </summary>
	    [Binding]
	    public bool IsInWaitingMode => Data?.ShowType == GymUnlockViewData.GymUnlockViewDataType.Timer;

	    /// <summary>
	    /// Recomputed from the clock on every read; change notifications for it are raised only
	    /// when Data is replaced.
	    /// </summary>
	    [Binding]
	    public string TimeLeft
	    {
		    get
		    {
				return PrintHelper.GetTimeString(TimeSpanLeft);
		    }
	    }

		[Binding]
	    public string Title
	    {
		    get { return title; }
		    set
		    {
			    if (string.Equals(title, value))
				    return;

			    title = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public string MessageText
	    {
		    get { return messageText; }
		    set
		    {
			    if (string.Equals(messageText, value))
				    return;

			    messageText = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public string PriceText
	    {
		    get { return priceText; }
		    set
		    {
			    if (string.Equals(priceText, value))
				    return;

			    priceText = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public bool PriceTextActive
	    {
		    get { return priceTextActive; }
		    set
		    {
			    if (priceTextActive == value)
				    return;

			    priceTextActive = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public bool ButtonBucksIconActive
	    {
		    get { return buttonBucksIconActive; }
		    set
		    {
			    if (buttonBucksIconActive == value)
				    return;

			    buttonBucksIconActive = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public bool UnlockTextActive
	    {
		    get { return unlockTextActive; }
		    set
		    {
			    if (unlockTextActive == value)
				    return;

			    unlockTextActive = value;
			    OnPropertyChanged();
		    }
	    }

	    [Binding]
	    public Sprite BackSprite => BackSpriteLoader?.Sprite;

	    #region Private properties

	    /// <summary>
	    /// Time from now until the skip end in UTC, for example 90 seconds when EndTime is a minute
	    /// and a half ahead; zero when not waiting.
	    /// </summary>
	    private System.TimeSpan TimeSpanLeft
	    {
		    get
		    {
			    return IsInWaitingMode
				    ? Data.Skippable.EndTime - System.DateTime.UtcNow
				    : System.TimeSpan.Zero;
		    }
	    }

		/// <summary>
		/// Also raises BackSprite, because that binding reads its sprite through this loader.
		/// </summary>
		private GalraLio.MyGym.View.Actions.LazyImageContainer BackSpriteLoader
		{
			get
			{
				return backSpriteLoader;
			}
			set
			{
				if (Equals(backSpriteLoader, value))
					return;

				backSpriteLoader = value;
				OnPropertyChanged(nameof(BackSprite));
				OnPropertyChanged(nameof(BackSpriteLoader));
			}
		} 

		/// <summary>
		/// Replacing the data also raises the waiting flag and both time properties, since all of
		/// them are derived from it.
		/// </summary>
		private GymUnlockViewData Data
		{
		    get
		    {
			    return data;
		    }
		    set
		    {
			    if (Equals(data, value))
				    return;

			    data = value;
			    OnPropertyChanged(nameof(IsInWaitingMode));
			    OnPropertyChanged(nameof(TimeSpanLeft));
			    OnPropertyChanged(nameof(TimeLeft));
			    OnPropertyChanged(nameof(Data));
			}
	    }

		#endregion

		#endregion

		#region Editor assigned

		[SerializeField]
	    ColorTriad colors;

#endregion
    
        private System.Func<RoomType, System.Threading.Tasks.Task<bool>> optionsOnUnlockPressed;
	    private ItemPriceViewModel priceOfUnlock = ItemPriceViewModel.Default;
	    private GymUnlockViewData data;
	    private string title;
	    private string messageText;
	    private string priceText;
	    private bool priceTextActive;
	    private bool buttonBucksIconActive;
	    private bool unlockTextActive;
	    private GalraLio.MyGym.View.Actions.LazyImageContainer backSpriteLoader;

		/// <summary>
		/// Call order matters: the callback and Data are stored first because IsInWaitingMode reads
		/// Data, and the price, texts and background image then follow from the new data.
		/// </summary>
		public void SetData(GymUnlockViewData data, System.Func<RoomType, System.Threading.Tasks.Task<bool>> optionsOnUnlockPressed)
        {
			this.optionsOnUnlockPressed = optionsOnUnlockPressed;
			Data = data;

            // While waiting, the price uses the default price and no formatters. Otherwise the
            // unlock cost is shown with formatters that compare it against stored resources and
            // wallet currency, colored with the editor-assigned colors.
            if (IsInWaitingMode)
            {
                PriceOfUnlock = new ItemPriceViewModel(
                    ItemPrice.Default,
                    null,
                    null);
            }
            else
            {
                PriceOfUnlock = new ItemPriceViewModel(
                    data.UnlockCost.ToItemPrice(),
                    new ResourcesTotalFormatter() {LogicStorage = Storage, Colors = colors},
                    new CurrencyTotalFormatter() {Wallet = Wallet, Colors = colors});
            }

            Title = Data.Title;
            MessageText = data.MessageText;
            PriceText = data.PriceText;
            PriceTextActive = data.PriceTextActive;
            ButtonBucksIconActive = data.ButtonBucksIconActive;

			// With no image provider the loader becomes null, so BackSprite is null and no load
			// starts; otherwise the high-resolution image is requested with this view model passed
			// in.
			BackSpriteLoader = UnlockImageProvider?.GetImageFor(data.RoomName);
	        BackSpriteLoader?.LoadHighRes(this);
        }

		#region View Bindings

		[Binding]
	    public void OnUnlockClick()
	    {
		    optionsOnUnlockPressed.Invoke(Data.RoomName);
	    }

	    #endregion
    }

    /// <summary>
    /// Builds a rich-text "have/need" string. When have is below need, have gets the not-enough
    /// color and "/need" the neutral color; otherwise the whole text gets the enough color.
    /// </summary>
    public class TotalFormatterBase
    {
	    public ColorTriad Colors { get; set; }

		public string GetFormattedString(int iHave, int iNeed)
	    {
		    var bNotEnough = iHave < iNeed;
		    // Rough width of both numbers. For 1500 and 200 it is 3 + 2 + 2 = 7, which exceeds 6
		    // and moves need onto a new line after the slash. For 50 and 120 it is 1 + 2 + 2 = 5,
		    // so they stay on one line.
		    float fChars = Mathf.Floor(Mathf.Log10(iHave + 1)) + Mathf.Floor(Mathf.Log10(iNeed + 1)) + 2;
		    string sReturn = "";
		    if (fChars > 6)
			    sReturn = "\r\n";
		    if (bNotEnough)
			    return string.Format("<color={0}>{1}</color><color={2}>/{3}{4}</color>",
				    Colors.NotEnoughColor.ToRGBHex(),
				    iHave,
				    Colors.NeutralColor.ToRGBHex(),
				    sReturn,
				    iNeed);
		    return string.Format("<color={0}>{1}/{2}{3}</color>",
			    Colors.EnoughColor.ToRGBHex(),
			    iHave,
			    sReturn,
			    iNeed);
	    }
    }

	/// <summary>
	/// Compares the stored count of the resource's type with the amount required.
	/// </summary>
	public class ResourcesTotalFormatter : TotalFormatterBase, IAmountFormatter<IResource>
	{
		public Logic.Storables.IStorage LogicStorage { get; set; }

		public string Format(IResource thingToFormat)
		{
			var iHave = LogicStorage.GetResourcesCount(thingToFormat.Type);
			var iNeed = thingToFormat.Amount;

			return GetFormattedString(iHave, iNeed);
		}
	}

	/// <summary>
	/// Compares the wallet balance of the currency's type with the amount required.
	/// </summary>
	public class CurrencyTotalFormatter : TotalFormatterBase, IAmountFormatter<Logic.Currencies.ICurrency>
	{
		public Logic.Player.Wallet.IWallet Wallet { get; set; }
		 
		public string Format(Logic.Currencies.ICurrency thingToFormat)
		{
			var iHave = Wallet.GetAmountOf(thingToFormat.Type);
			var iNeed = thingToFormat.Amount;
			return GetFormattedString(iHave, iNeed);
		}
	}
}
