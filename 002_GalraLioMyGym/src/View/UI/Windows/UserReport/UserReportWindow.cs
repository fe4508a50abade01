/*
 * User report window that builds the text appended to the report description, optionally adding
 * the saved profile id.
 */
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    public class UserReportWindow : Window<UserReportWindowViewModel, UserReportWindowOptions>
    {
        [Inject]
        public LocallySavedData LocallySavedData { get; set; }

        public override WindowType Type => new UserReportWindowType();

        protected override UserReportWindowOptions DefaultOptions => new UserReportWindowOptions();

        protected override void ParseOptions(UserReportWindowOptions opts)
        {
            if (opts.IncludeProfileId)
            {
                // Appends to the options object itself, so its AdditionalInformation changes too.
                opts.AdditionalInformation += "\nProfileId: " + LocallySavedData.ProfileId;
            }
            // Non-empty text is wrapped in brackets; for example, empty extra text plus the id
            // becomes a bracketed line break and profile id, while empty or null text gives an
            // empty postfix.
            ViewModel.DescriptionPostfix = opts.AdditionalInformation?.Length > 0 ? "[" + opts.AdditionalInformation + " ]" : string.Empty;
        }
    }
}
