using System;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    /// <summary>
    /// The view of one special offer inside the offers window: which offer views it draws
    /// (ViewId), filling it with the offer, and telling when the player is done with it.
    /// </summary>
    public interface IOfferViewModel
    {
        string ViewId { get; }

        event Action OfferViewed;

        void Init(IOffer next, Action sendOffersWindowClosed);

        /// <summary>Destroys the view unless it must stay; true when it was destroyed.</summary>
        bool TryDestroying();
    }
}
