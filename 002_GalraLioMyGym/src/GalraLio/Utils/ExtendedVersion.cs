using System;
using System.Linq;

namespace GalraLio.Utils
{
    /// <summary>
    /// A version string such as "1.4.2" or "1.4.2-rc1": up to four dot-separated numbers, each
    /// read from its leading digits; missing parts count as 0, so "1.4" equals "1.4.0.0".
    /// </summary>
    public class ExtendedVersion
    {
        private readonly int[] parts = new int[4];

        public ExtendedVersion(string version)
        {
            var fields = (version ?? string.Empty).Trim().Split('.');
            for (var i = 0; i < parts.Length && i < fields.Length; i++)
            {
                var digits = new string(fields[i].TakeWhile(char.IsDigit).ToArray());
                parts[i] = digits.Length > 0 ? int.Parse(digits) : 0;
            }
        }

        public Version ToVersion()
        {
            return new Version(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>
        /// The version as one number that orders like the version, three decimal digits per part:
        /// "1.4.2" gives 1004002000.
        /// </summary>
        public long ToNumeric()
        {
            return parts.Aggregate(0L, (number, part) => number * 1000 + Math.Min(part, 999));
        }
    }
}
