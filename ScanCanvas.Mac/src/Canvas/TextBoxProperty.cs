/*
 * Holds the style for an editable text box: fill and stroke colours, stroke thickness, font name,
 * Mac font name, face name, style, weight and size, and letter spacing with its unit. Defaults
 * include stroke thickness 10, font size 72, normal weight and letter spacing measured in points.
 */
namespace ScanCanvas.Canvas
{
    public class TextBoxProperty : ITextBoxProperty
    {
        public long FillColor { get; set; } = 0xFF000000;
        public long StrokeColor { get; set; } = 0xFF000000;
        public int StrokeThickness { get; set; } = 10;

        public double FontSize { get; set; } = 72;
        public string FontName { get; set; }
        public string MacFontName { get; set; }
        public ScanCanvas.Text.FontStyle FontStyle { get; set; } = ScanCanvas.Text.FontStyle.FromMac(0ul);
        public ScanCanvas.Text.FontWeight FontWeight { get; set; } = ScanCanvas.Text.FontWeight.FromMac(ScanCanvas.Text.MacFontWeights.Normal);
        public double LetterSpacing { get; set; }
        public Geometry.UnitConverter.Unit LetterSpacingUnit { get; set; } = Geometry.UnitConverter.Unit.POINT;

        public string FontFaceName { get; set; }
    }
}
