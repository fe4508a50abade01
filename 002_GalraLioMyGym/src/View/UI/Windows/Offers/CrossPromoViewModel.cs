/*
 * Backs a cross-promotion offer window. Init passes the offer to the base class for analytics,
 * keeps it as a SpecialOffer and shows its FitBucks reward. RemindLater only raises OfferViewed.
 * TryOut opens the configured URL, purchases the offer, raises OfferViewed, then registers a
 * mailbox news message carrying the same reward. Bindable values raise PropertyChanged only when
 * the stored value actually changes.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Network.Messages;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public class CrossPromoViewModel : OfferViewModelWithAnalytics, INotifyPropertyChanged
    {
        /// <summary>
        /// Used as the reward when the offer has no content entries.
        /// </summary>
        private const int DefaultFitbucksReward = 20;

        [UsedImplicitly]
        [EditorAssigned, SerializeField]
        private string viewId;

        [EditorAssigned, SerializeField]
        private string urlToOpen;

        /// <summary>
        /// Injected dependency; like the other setters in this class, it skips notification when
        /// the new value equals the current one.
        /// </summary>
        [Inject]
        public IDateTime DateTime
        {
            get { return dateTime; }
            set
            {
                if (Equals(dateTime, value))
                {
                    return;
                }

                dateTime = value;
                OnPropertyChanged();
            }
        }

        [Inject]
        public INewsProvider NewsProvider
        {
            get { return newsProvider; }
            set
            {
                if (Equals(newsProvider, value))
                {
                    return;
                }

                newsProvider = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised by both RemindLater and TryOut, so listeners learn that the player has dealt with
        /// this offer either way.
        /// </summary>
        public override event Action OfferViewed;

        /// <summary>
        /// Takes the Bucks of the first content entry, or the default when there is none. For
        /// example, a first entry with Bucks 50 gives 50, and empty contents give 20. Offer must be
        /// set before this is read; Init reads it only after its null check.
        /// </summary>
        private int FitBucksRewardAmount =>
            Offer.Info.Contents.FirstOrDefault()?.Bucks
            ?? DefaultFitbucksReward;

        [Binding]
        public int FitBucksAmount
        {
            get { return fitBucksAmount; }
            set
            {
                if (fitBucksAmount == value)
                {
                    return;
                }

                fitBucksAmount = value;
                OnPropertyChanged();
            }
        }

        public sealed override string ViewId => viewId;

        private IDateTime dateTime;

        private INewsProvider newsProvider;

        private int fitBucksAmount;

        /// <summary>
        /// Destroys the view at once and always reports success, with no closed-state check.
        /// </summary>
        public override bool TryDestroying()
        {
            Destroy(gameObject);
            return true;
        }

        /// <summary>
        /// The base call sends the "Show Promo" analytics first. If next is not a SpecialOffer,
        /// Offer becomes null and FitBucksAmount keeps its previous value.
        /// </summary>
        public sealed override void Init(IOffer next, Action sendOffersWindowClosed)
        {
            base.Init(next, sendOffersWindowClosed);
            Offer = next as SpecialOffer;
            if (Offer == null)
            {
                return;
            }

            FitBucksAmount = FitBucksRewardAmount;
        }

        private SpecialOffer offer;
        public SpecialOffer Offer
        {
            get { return offer; }
            set
            {
                if (Equals(offer, value))
                {
                    return;
                }

                offer = value;

                // Both of these values are computed from the offer, so listeners are told they may
                // have changed.
                OnPropertyChanged(nameof(FitBucksRewardAmount));
                OnPropertyChanged(nameof(messageForMailbox));

                OnPropertyChanged();
            }
        }

        [Binding]
        public void RemindLater()
        {
            OfferViewed?.Invoke();
        }

        /// <summary>
        /// The order matters: the URL opens, the offer is purchased and OfferViewed fires before
        /// the mailbox reward is built and registered. The analytics event is sent last.
        /// </summary>
        [Binding]
        public void TryOut()
        {
            Application.OpenURL(urlToOpen);
            Offer.Purchase();
            OfferViewed?.Invoke();
            // The reward in the message is read again here, so it matches the current offer's
            // bucks.
            var msg = JsonConvert.DeserializeObject<NewsMessage>(messageForMailbox);
            NewsProvider.Register(msg);
            Analytics.GameEvent("Promo ClickOnTry");
        }

        /// <summary>
        /// Rebuilt on every read. The JSON has a fixed Id, localized texts, a single FitBucks
        /// currency reward and ShowOnStartup true. The amount is spliced in with the invariant
        /// culture, so the number is always written in the same culture-independent form.
        /// </summary>
        private string messageForMailbox =>
@"{
    ""Id"": ""PowerMiners_promoReward"",
	""Message"": 
	[
		{	""Language"" : ""English"",
			""Text"" : ""Dear Friend, Thanks for joining to the list of Power Miners fans. Take your bonuses now!""
		},
		{	""Language"" : ""Russian"",
			""Text"" : ""Дорогой Друг, Спасибо, что проявили интерес к игре Power Miners. Не забудьте забрать небольшой бонус за свое участие!""
		},
		{	""Language"" : ""French"",
			""Text"" : ""Cher ami, Merci de vous joindre à la liste des fans de Power Miners. Prenez vos bonus maintenant!""
		},
		{	""Language"" : ""German"",
			""Text"" : ""Lieber Freund, Vielen Dank für die von Power Miners Fans auf die Liste beizutreten. Nehmen Sie sich Boni jetzt!""
		},
		{	""Language"" : ""Spanish"",
			""Text"" : ""Querido amigo, Gracias por unirse a la lista de fans de Power Miners. Tome sus bonos ahora!""
		},
		{	""Language"" : ""Italian"",
			""Text"" : ""Caro amico, Grazie per l'adesione alla lista di Potenza fan minatori. Prendete il vostro bonus ora!""
		},
		{	""Language"" : ""Portuguese"",
			""Text"" : ""Querido amigo, Obrigado por se juntar à lista de fãs Power Miners. Tome o seu bônus agora!""
		},
		{	""Language"" : ""ChineseSimplified"",
			""Text"" : ""亲爱的朋友，感谢您加入到电源矿工球迷的列表。把你的奖金吧！""
		},
		{	""Language"" : ""Turkish"",
			""Text"" : ""Sevgili arkadaşım, Güç Madenciler taraftarların listesine katıldığınız için teşekkür ederiz. Şimdi ikramiye al!""
		},
		{	""Language"" : ""Japanese"",
			""Text"" : ""親愛なる友人、 パワー・マイナーズファンのリストに参加していただきありがとうございます。今、あなたのボーナスを持っていこう！""
		},
		{	""Language"" : ""Korean"",
			""Text"" : ""친구에게, 전원 광부 팬의 목록에 가입 주셔서 감사합니다. 지금 보너스를 잡아!""
		},
		{	""Language"" : ""Arabic"",
			""Text"" : ""صديق عزيز، شكرا للانضمام إلى قائمة عمال المناجم الطاقة المشجعين. تأخذ المكافآت الخاصة بك الآن!""
		}
	],

	""CurrenciesReward"" : 
		[
			{
				""type"" : ""FitBucks"",
				""amount"" : " + FitBucksRewardAmount.ToString(CultureInfo.InvariantCulture) + @"
			}
		],
	""ShowOnStartup"": true
}";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when none is passed.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
