using System.Globalization;

namespace ScanCanvas.Misc
{
    /// <summary>
    /// A colour held as a 32-bit ARGB value in a long, alpha in the top byte.
    /// </summary>
    public class Color
    {
        private readonly long mArgb;

        /// <summary>
        /// Creates the colour from an ARGB value.
        /// </summary>
        public Color(long argb)
        {
            mArgb = argb & 0xFFFFFFFF;
        }

        /// <summary>
        /// Creates the colour from an ARGB value.
        /// </summary>
        public static Color FromInt(long argb)
        {
            return new Color(argb);
        }

        /// <summary>
        /// Returns the ARGB value.
        /// </summary>
        public long ToArgb()
        {
            return mArgb;
        }

        /// <summary>
        /// The colour as "#AARRGGBB".
        /// </summary>
        public override string ToString()
        {
            return "#" + mArgb.ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
