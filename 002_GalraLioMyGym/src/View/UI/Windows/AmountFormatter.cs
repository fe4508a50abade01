/*
 * Two formatters turn anything that has an Amount into display text: one prints the bare amount,
 * and the other puts a fixed prefix in front of it.
 */
using GalraLio.MyGym.Data.PlayerProfile;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class AmountFormatterSimple : IAmountFormatter<IHasAmount>
    {
        public string Format(IHasAmount thing)
        {
            return thing.Amount.ToString();
        }
    }
    
    public class PrefixAmountFormatter : IAmountFormatter<IHasAmount>
    {
        private string prefix;

        public PrefixAmountFormatter(string prefix)
        {
            this.prefix = prefix;
        }

        public string Format(IHasAmount thingToFormat)
        {
            // With prefix "x" and Amount 5 this yields "x5".
            return string.Format("{0}{1}", prefix, thingToFormat.Amount);
        }
    }
}
