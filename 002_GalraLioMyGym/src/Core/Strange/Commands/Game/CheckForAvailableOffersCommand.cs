/*
 * Fetches the pending special offers and, if there is at least one, opens the special offers
 * window with them. The command stays retained until that window reports it has closed. With no
 * offers it ends at once and shows nothing.
 */
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Offers;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class CheckForAvailableOffersCommand : strange.extensions.command.impl.Command
    {
        private GUIRoot gui;

        [Inject] public IOffersProvider SpecialOffers { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public OffersWindowClosed OffersWindowClosed { get; set; }

        public override void Execute()
        {
            var pendingOffers = SpecialOffers.FetchPendingOffers();

            if (!pendingOffers.Any())
                return;

            // Keeps the command alive after Execute returns; the matching Release is in
            // OnWindowClosed.
            Retain();
            // AddOnce detaches the handler after its first call, so Release runs a single time per
            // execution.
            OffersWindowClosed.AddOnce(OnWindowClosed);
            WindowWithOptionsRequest.Dispatch(new View.UI.WindowTypes.SpecialOffers(),
                new SpecialOffersWindowOptions
                {
                    Offers = pendingOffers.ToArray(),
                });
        }

        private void OnWindowClosed()
        {
            Release();
        }
    }
}
