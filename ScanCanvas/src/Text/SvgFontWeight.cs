using System;
using System.Globalization;

namespace ScanCanvas.Text
{
    /// <summary>
    /// Reads the SVG font-weight attribute.
    /// </summary>
    public static class SvgFontWeight
    {
        /// <summary>
        /// Maps "normal", "bold", "lighter", "bolder" and the numbers 100 to 900 (rounded to the
        /// nearest hundred) to a weight; anything else, or no value, is Normal.
        /// </summary>
        public static WinFontWeight Convert(string fontWeight)
        {
            switch (fontWeight?.Trim().ToLowerInvariant())
            {
                case "bold":
                case "bolder":
                    return WinFontWeights.Bold;
                case "lighter":
                    return WinFontWeights.Light;
            }
            if (!double.TryParse(fontWeight, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return WinFontWeights.Normal;
            }
            switch ((int)Math.Round(Math.Min(Math.Max(number, 100), 900) / 100))
            {
                case 1: return WinFontWeights.Thin;
                case 2: return WinFontWeights.ExtraLight;
                case 3: return WinFontWeights.Light;
                case 5: return WinFontWeights.Medium;
                case 6: return WinFontWeights.SemiBold;
                case 7: return WinFontWeights.Bold;
                case 8: return WinFontWeights.ExtraBold;
                case 9: return WinFontWeights.Black;
                default: return WinFontWeights.Normal;
            }
        }
    }
}
