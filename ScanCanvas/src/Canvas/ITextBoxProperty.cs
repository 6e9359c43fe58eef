/*
 * Text box styling held as plain read-write properties: font name and face name, style, weight,
 * size, fill and stroke colors, stroke thickness and letter spacing.
 */
namespace ScanCanvas.Canvas
{
    using static ScanCanvas.Geometry.UnitConverter;
    using ScanCanvas.Text;

    public interface ITextBoxProperty
    {
        string FontName { get; set; }

        FontStyle FontStyle { get; set; }

        FontWeight FontWeight { get; set; }

        long FillColor { get; set; }

        long StrokeColor { get; set; }

        int StrokeThickness { get; set; }

        double FontSize { get; set; }

        double LetterSpacing { get; set; }

        /// <summary>
        /// LetterSpacing has meaning only together with this unit, which is the Unit type imported
        /// statically from UnitConverter.
        /// </summary>
        Unit LetterSpacingUnit { get; set; }

        string FontFaceName { get; set; }
    }
}
