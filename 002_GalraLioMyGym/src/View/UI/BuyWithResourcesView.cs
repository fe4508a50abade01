using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Window that buys something with resources (and coins): the cost list with what is missing,
    /// a header with one of its header sub-views shown, and the buy button with the extra FitBucks
    /// price that covers the shortage.
    /// </summary>
    public class BuyWithResourcesView : UIBaseView
    {
        public CostViewSubList costView { get; private set; }

        public override WindowType Type => new BuyWithResources();

        public string header
        {
            set { genericView.SetText("header", value); }
        }

        public string actionButtonPrefixText
        {
            set { genericView.SetText("actionButtonPrefix", value); }
        }

        public int priceTotal
        {
            set { genericView.SetText("priceTotal", value.ToString()); }
        }

        public bool extraPriceOn
        {
            set { genericView.SetActive("extraPrice", value); }
        }

        protected override void Awake()
        {
            base.Awake();
            costView = GetComponentInChildren<CostViewSubList>(true);
        }

        /// <summary>Shows the header sub-view of that name alone and returns it.</summary>
        public UIGenericView IsolateHeader(string headerAlias) => genericView.IsolateSubView(headerAlias);
    }
}
