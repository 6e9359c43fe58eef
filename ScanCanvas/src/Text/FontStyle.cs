/*
 * Font style that keeps whichever platform value it was created from and derives the other
 * platform's value on each read.
 */
namespace ScanCanvas.Text
{
    public class FontStyle
    {
        public WinFontStyles WinFontStyle
        {
            get { return this.winFontStyle ?? MacToWin(this.MacFontStyle); }
        }

        public ulong MacFontStyle
        {
            // Passes the raw nullable field, so with neither value set this yields 0 rather than
            // calling back into WinFontStyle.
            get { return this.macFontStyle ?? WinToMac(this.winFontStyle); }
        }

        private WinFontStyles? winFontStyle;
        private ulong? macFontStyle;

        public static FontStyle FromWin(WinFontStyles fontStyle)
        {
            return new FontStyle { winFontStyle = fontStyle, macFontStyle = null };
        }

        public static FontStyle FromMac(ulong fontStyle)
        {
            return new FontStyle { winFontStyle = null, macFontStyle = fontStyle };
        }


        public static WinFontStyles MacToWin(ulong macFontStyle)
        {
            var italic = 1ul;
            // Only bit 0 matters: 3 maps to Italic, 2 to Normal; Oblique becomes 1 on the way
            // back, so it returns as Italic.
            return (macFontStyle & italic) != 0 ? WinFontStyles.Italic : WinFontStyles.Normal;
        }

        public static ulong WinToMac(WinFontStyles? winFontStyle)
        {
            return winFontStyle == WinFontStyles.Italic || winFontStyle == WinFontStyles.Oblique ? 1ul : 0;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FontStyle)) return false;

            var fs = (FontStyle)obj;
            // Compares derived values, so FromWin(Italic) equals FromMac(1).
            return this.MacFontStyle == fs.MacFontStyle && this.WinFontStyle == fs.WinFontStyle;
        }

        public override int GetHashCode()
        {
            return this.MacFontStyle.GetHashCode() ^ this.WinFontStyle.GetHashCode();
        }
    }
}
