/*
 * Exposes the theme's primary colours as hex strings, plus Color properties parsed from them on
 * every access.
 */
using Xamarin.Forms;

namespace WeltaRa.Zeta
{
    public class ColorEx
    {
        public static string PrimaryHex = "#009688";
        public static string PrimaryDarkHex = "#00796B";

        public static Color Primary => Color.FromHex(PrimaryHex);
        public static Color PrimaryDark => Color.FromHex(PrimaryDarkHex);
    }
}
