/*
 * Backs one bank offer tile as a bindable INotifyPropertyChanged object. Each setter ignores an
 * unchanged value. It also raises the names of the computed properties that depend on it:
 * CostValue, CostIcon and PriceColor from Value, IsBestValue and IsPopular from Badge, and
 * IsExtraPercent from Percent and IsOneTimeOffer. Clicking the tile sends Data through the
 * injected TryToBuyInAppItem signal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using strange.extensions.injector.api;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows {
	
	[Binding]
	public class BankItemViewModel : INotifyPropertyChanged {
		private Sprite icon;
		private string priceReal;
		private List<ICurrency> costValues;
		private BankBadgeType badge;
		private BankShopItem data;
		private int percent;
		private bool isFree;
		private bool hasSoftPrice;
		private ItemPriceViewModel price;
		private bool isOneTimeOffer;
		private string oldCostValue;

		public event PropertyChangedEventHandler PropertyChanged;

		#region Binding

		[Binding]
		public string CostValue => string.Format( "{0:N0}", Value.First().Amount );
		
		[Binding]
		public Sprite CostIcon => Icons.Currencies.IconByType( Value.First().Type );
		
		[Binding] 
		public Sprite Icon
		{
			get => icon;
			set
			{
				if( Equals( icon, value ) ) return;
				icon = value;
				OnPropertyChanged( "Icon" );
			}
		}
		
		[Binding] 
		public string PriceReal
		{
			get => priceReal;
			set
			{
				if( string.Equals( priceReal, value, StringComparison.Ordinal ) ) return;
				priceReal = value;
				OnPropertyChanged( "PriceReal" );
			}
		}
		
		[Binding] 
		public bool IsBestValue => Badge == BankBadgeType.Best;
		
		[Binding] 
		public bool IsExtraPercent => Percent > 0 && ! IsOneTimeOffer;
		
		[Binding] 
		public string ExtraPercent => $"{Percent}% {Loc.Get( "idMore" )}";
		
		[Binding] 
		public bool IsPopular => Badge == BankBadgeType.Popular;
		
		#endregion
		
		public List<ICurrency> Value
		{
			get => costValues;
			set
			{
				if( Equals( costValues, value ) ) return;
				costValues = value;
				// The raised names must match the bound property names exactly, which is why some
				// of them use nameof.
				OnPropertyChanged( "CostValue" );
				OnPropertyChanged( nameof(CostIcon) );
				OnPropertyChanged( nameof(PriceColor) );
				OnPropertyChanged( "Value" );
			}
		}

		public BankBadgeType Badge
		{
			get => badge;
			set
			{
				if( badge == value ) return;
				badge = value;
				OnPropertyChanged( nameof(IsBestValue) );
				OnPropertyChanged( nameof(IsPopular) );
				OnPropertyChanged( "Badge" );
			}
		}

		[Binding]
		public UnityEngine.Color PriceColor
		{
			get
			{
				// Coins and any currency other than FitBucks both get the same yellow; FitBucks
				// gets green.
				if( Value.First().Type == CurrencyType.Coins )
					return new Color(1f, 210 / 255f, 0f);
				if( Value.First().Type == CurrencyType.FitBucks )
					return new Color(167 / 255f, 229 / 255f, 0f);
				return new Color(1.0f, 210 / 255f, 0f);
			}
		}
		
		[Binding]
		public bool HasSoftPrice
		{
			get => hasSoftPrice;
			set
			{
				if( hasSoftPrice == value ) return;
				hasSoftPrice = value;
				OnPropertyChanged( "HasSoftPrice" );
			}
		}
		
		[Binding]
		public ItemPriceViewModel Price
		{
			get => price;
			set
			{
				if( Equals( price, value ) ) return;
				price = value;
				OnPropertyChanged( "Price" );
			}
		}
		
		[Inject]
		public TryToBuyInAppItem TryToBuyInAppItem { get; set; }

		public BankShopItem Data
		{
			get => data;
			set
			{
				if( Equals( data, value ) ) return;
				data = value;
				OnPropertyChanged( "Data" );
			}
		}

		[Binding]
		public bool IsOneTimeOffer
		{
			get => isOneTimeOffer;
			set
			{
				if( isOneTimeOffer == value ) return;
				isOneTimeOffer = value;
				OnPropertyChanged( nameof(IsExtraPercent) );
				OnPropertyChanged( "IsOneTimeOffer" );
			}
		}
		
		[Binding]
		public string OldCostValue
		{
			get => oldCostValue;
			set
			{
				if( string.Equals( oldCostValue, value, StringComparison.Ordinal ) ) return;
				oldCostValue = value;
				OnPropertyChanged( nameof(OldCostValue) );
			}
		}

		public int Percent
		{
			get => percent;
			set
			{
				if( percent == value ) return;
				percent = value;
				OnPropertyChanged( nameof(IsExtraPercent) );
				OnPropertyChanged( nameof(ExtraPercent) );
				OnPropertyChanged( "Percent" );
			}
		}

		public bool IsFree
		{
			get => isFree;
			set
			{
				if( isFree == value ) return;
				isFree = value;
				OnPropertyChanged( "IsFree" );
			}
		}

		[Binding]
		public void OnClick() { TryToBuyInAppItem.Dispatch( Data, () => { } ); }

		public virtual void OnPropertyChanged( string propertyName )
		{
			// Copying the event to a local first keeps an unsubscribe between the null check and
			// the call from causing a null invocation.
			var handler = PropertyChanged;
			if( handler != null )
				handler( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}
}
