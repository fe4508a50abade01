/*
 * Loads the legal texts from DataTables once after injection and takes the legal Version from the
 * privacy policy's first line.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Core.Legal
{
    /// <summary>
    /// This class parses legal texts from datatables and stores them locally.
    /// </summary>
    public class LegalDataProvider
    {
        [Inject]
        public DataTables DataTables { get; set; }

        /// <summary>
        /// Text from PP. First line of PP text is its version
        /// </summary>
        public string PrivacyPolicy { get; private set; }
        
        public string TermsOfUse { get; private set; }

        /// <summary>
        /// Current version of legal. Every time it changes - user will be asked to agree and confirm ToS once more.
        /// </summary>
        public int Version { get; private set; }

        [PostConstruct]
        public void Init()
        {
            var raw = DataTables.PrivacyPolicy;
            // For raw "3\nText", space is 1, Version becomes 3 and PrivacyPolicy becomes "\nText",
            // keeping the leading newline. Text with no newline, or with a first line that is not
            // an integer, makes Init throw.
            var space = raw.IndexOf('\n');
            PrivacyPolicy = raw.Substring(space);
            Version = int.Parse(raw.Substring(0, space));
            TermsOfUse = DataTables.TermsOfUse;
        }
    }
}
