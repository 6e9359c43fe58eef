using System;

namespace ScanCanvas.Misc
{
    /// <summary>
    /// Reads colours written as HTML, CSS or SVG text.
    /// </summary>
    public static class ColorTranslator
    {
        /// <summary>
        /// Parses "#RGB", "#RRGGBB", eight hex digits or a colour name such as "red". Eight digits
        /// are read as #AARRGGBB, or as #RRGGBBAA when svg is true, as CSS writes them. Empty or
        /// unreadable text gives the default colour.
        /// </summary>
        /// <param name="html">colour text</param>
        /// <param name="defaultColor">ARGB value returned when the text is not a colour</param>
        /// <param name="svg">true to read eight hex digits with alpha last</param>
        public static Color FromHtml(string html, long defaultColor = 0xFF000000, bool svg = false)
        {
            var text = html?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return new Color(defaultColor);
            }
            if (svg && text.Length == 9 && text[0] == '#'
                && uint.TryParse(text.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out var rgba))
            {
                return new Color((rgba >> 8) | ((rgba & 0xFF) << 24));
            }
            try
            {
                var c = System.Drawing.ColorTranslator.FromHtml(text);
                return c.IsEmpty ? new Color(defaultColor) : new Color((uint)c.ToArgb());
            }
            catch (Exception)
            {
                return new Color(defaultColor);
            }
        }

        /// <summary>
        /// Packs alpha, red, green and blue bytes into an ARGB value.
        /// </summary>
        public static long FromARGB(byte a, byte r, byte g, byte b)
        {
            return ((long)a << 24) | ((long)r << 16) | ((long)g << 8) | b;
        }
    }
}
