/*
 * Carries the currency, free amount and network-check flag that BankWindow hands to the bank view
 * model.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class BankWindowOptions : IWindowOptions
    {
        public CurrencyType Currency { get; set; }
        public int FreeAmount { get; set; }
        public bool DoNotCheckInternet { get; set; }
    }
}
