/*
 * Text content and font settings of a text free-form, with the glyphs generated from them cached
 * in Glyphs. Setting FontName, FontStyle, FontWeight or FontFaceName through its property stamps
 * the static OS into OsType and clears Glyphs, so glyphs must be regenerated; the constructor and
 * CopyTo write the fields directly and avoid this. OsType records which platform FontName belongs
 * to, and Clone uses it to pass the name to the matching constructor parameter.
 */
using ScanCanvas.Geometry;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Text
{
    public class TextPath
    {
        public string Text { get; set; }

        private string fontName;
        public string FontName
        {
            get { return fontName; }
            set
            {
                fontName = value;
                UpdateFont();
            }
        }

        private FontStyle fontStyle;
        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set
            {
                fontStyle = value;
                UpdateFont();
            }
        }

        private FontWeight fontWeight;
        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
                UpdateFont();
            }
        }

        public double Width
        {
            // Size comes from the owning free-form, so Owner must be set before Width or Height is
            // read.
            get { return this.Owner.Width; }
        }

        public double Height
        {
            get { return this.Owner.Height; }
        }

        private string fontFaceName;
        public string FontFaceName
        {
            get { return fontFaceName; }
            set
            {
                fontFaceName = value;
                UpdateFont();
            }
        }

        public double FontSize { get; set; }

        public double LetterSpacing { get; set; }

        public Geometry.UnitConverter.Unit LetterSpacingUnit { get; set; } = Geometry.UnitConverter.Unit.sc;

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public OsType OsType { get; private set; }
        /// <summary>
        /// Shared across all instances; it is the value a font property change writes into OsType.
        /// </summary>
        public static OsType OS { get; set; }

        public GlyphCollection Glyphs { get; set; }

        public FittingInfo FittingInfo { get; set; }

        public IFreeForm Owner { get; set; }

        public TextPath(string text, string fontName, WinFontStyles? fontStyle, WinFontWeight? fontWeight, double fontSize, double letterSpacing, Geometry.UnitConverter.Unit letterSpacingUnit, string macFontName = "", ulong macFontTraitMask = 0, int macFontWeight = -1, double scaleX = 1, double scaleY = 1, string faceName = "")
        {
            // A non-empty Mac name selects the Mac branch, and the Windows name, style and weight
            // are then ignored; otherwise fontStyle and fontWeight must not be null, as .Value
            // throws InvalidOperationException. Glyphs, FittingInfo and Owner start null.
            if (string.IsNullOrEmpty(macFontName))
            {
                this.fontName = fontName;
                this.fontStyle = FontStyle.FromWin(fontStyle.Value);
                this.fontWeight = FontWeight.FromWin(fontWeight.Value);
                this.OsType = OsType.Win;
            }
            else
            {
                this.fontName = macFontName;
                this.fontStyle = FontStyle.FromMac(macFontTraitMask);
                this.fontWeight = FontWeight.FromMac(macFontWeight);
                this.OsType = OsType.Mac;
            }
            this.Text = text;
            this.FontSize = fontSize;
            this.LetterSpacing = letterSpacing;
            this.LetterSpacingUnit = letterSpacingUnit;
            this.ScaleX = scaleX;
            this.ScaleY = scaleY;
            // Set through the field, so OsType keeps the value set by the branch that ran
            // above.
            this.fontFaceName = faceName;
        }

        /// <summary>
        /// The clone has no glyphs and is given the new owner; its fitting info is cloned for that
        /// owner.
        /// </summary>
        public virtual TextPath Clone(IFreeForm owner)
        {
            // Only the name slot matching OsType gets the font name, so the clone takes the same
            // constructor branch; style and weight go in both forms since each branch uses only
            // its own.
            var win = "";
            var mac = "";
            switch (this.OsType)
            {
                case OsType.Win:
                    win = this.FontName;
                    break;
                case OsType.Mac:
                    mac = this.FontName;
                    break;
            }
            // Scale is passed as 1 and set afterwards; the face name is passed to the constructor,
            // as setting its property afterwards would replace OsType with the current OS.
            return new TextPath(this.Text, win, this.FontStyle.WinFontStyle, this.FontWeight.WinFontWeight, this.FontSize, this.LetterSpacing, this.LetterSpacingUnit, mac, this.FontStyle.MacFontStyle, this.FontWeight.MacFontWeight, 1, 1, this.FontFaceName)
            {
                ScaleX = this.ScaleX,
                ScaleY = this.ScaleY,
                FittingInfo = this.FittingInfo?.Clone(owner as BaseFreeForm),
                Owner = owner
            };
        }

        public virtual void CopyTo(TextPath other)
        {
            // Glyphs and Owner of the target are left as they are, and its FittingInfo is kept
            // when the source has none.
            other.Text = this.Text;
            // Fields are written directly so glyph state is not cleared.
            other.fontName = this.FontName;
            other.fontStyle = this.FontStyle;
            other.fontWeight = this.FontWeight;
            other.FontSize = this.FontSize;
            other.LetterSpacing = this.LetterSpacing;
            other.LetterSpacingUnit = this.LetterSpacingUnit;
            other.ScaleX = this.ScaleX;
            other.ScaleY = this.ScaleY;
            // OsType is copied so the target's font name keeps its platform meaning.
            other.OsType = this.OsType;
            other.fontFaceName = this.FontFaceName;
            if (this.FittingInfo != null)
            {
                // The fitting info is cloned for the target's owner.
                other.FittingInfo = this.FittingInfo.Clone(other.Owner as BaseFreeForm);
            }
        }

        public void ChangeFlipHorizontal()
        {
            // Flipping only negates the sign; doing it twice restores the original scale.
            ScaleX = -ScaleX;
        }

        public void ChangeFlipVertical()
        {
            ScaleY = -ScaleY;
        }

        private void UpdateFont()
        {
            this.OsType = OS;
            Glyphs = null;
        }
    }
}
