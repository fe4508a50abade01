/*
 * Defaults include the profile id and add no extra description text.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows.UserReport
{
    public class UserReportWindowOptions : IWindowOptions
    {
        public bool IncludeProfileId = true;
        public string AdditionalInformation = string.Empty;
    }
}
