/*
 * Opens the bank on the currency given in its options, FitBucks by default. It sizes the grid
 * cells so that three columns and two rows fill the grid.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class BankWindow : Window<BankViewModel, BankWindowOptions>
    {
        public override WindowType Type => new Bank();
        public override LeanTweenType? TweenType => LeanTweenType.notUsed;

        protected override BankWindowOptions DefaultOptions => new BankWindowOptions
        {
            Currency = CurrencyType.FitBucks
        };

        [SerializeField, EditorAssigned] private bool resizeItems = true;

        protected override void ParseOptions(BankWindowOptions opts)
        {
            if (ViewModel == null)
                return;

            // The pack list is built before the network check, so it is already in place when a
            // failed check leads to OnBackgroundClick.
            ViewModel.Show(opts.Currency, opts.FreeAmount);

            if (opts.DoNotCheckInternet)
                return;

            if (!ViewModel.CheckAndReportNetworkState())
                OnBackgroundClick();
        }

        protected override void CheckLayout()
        {
            if (!resizeItems)
                return;

            GridLayoutGroup grid = GetComponentInChildren<GridLayoutGroup>();

            int padding = grid.padding.left;
            Rect rect = grid.GetComponent<RectTransform>().rect;
            // The grid's left padding serves as every margin and gap: four across the three
            // columns and three down the two rows. For a 960 by 600 rect with padding 20, cells
            // come out 293.3 by 270.
            float width = (rect.width - padding * 4f) / 3f;
            float height = (rect.height - padding * 3f) / 2f;
            grid.cellSize = new Vector2(width, height);
        }
    }
}
