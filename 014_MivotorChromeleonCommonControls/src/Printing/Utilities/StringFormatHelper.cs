namespace Mivotor.Chromeleon.CommonControls.Printing.Utilities
{
    // helper class for text formatting
    public class StringFormatHelper
    {
        // remove ampersand, otherwise only one "&" sign is displayed
        public static string RemoveAmpersand(string text)
        {
            // Every ampersand is dropped, so "R&D" prints as "RD"; a null text throws.
            return text.Replace("&", string.Empty);
        }

        public static string Combine(string text1, string text2)
        {
            // A null part is treated as empty, so Combine("A", null) gives "A ".
            return text1 + " " + text2;
        }

        public static string Indent(string text)
        {
            return "  " + text;
        }
    }
}
