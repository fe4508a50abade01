// Stand-in for the right-to-left text converter (RTL): no text is drawn here, so there are no glyph forms
// or visual order to produce; Convert hands the text back in its logical order.
namespace RTL
{
    public enum NumberFormat { KEEP }

    public enum ConvertDirection { HEBREW_TO_ARABIC }

    public static class RTLService
    {
        public static string Convert(string text, NumberFormat numberFormat, ConvertDirection direction) => text;
    }
}
