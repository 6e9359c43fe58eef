/*
 * Plain holder bundling a font's family name, style, weight and face name; the constructor just
 * copies its four arguments into freely settable properties.
 */
namespace ScanCanvas.Text
{
    public class FontInfo
    {
        public FontInfo(string name, FontStyle style, FontWeight weight, string faceName)
        {
            this.FontName = name;
            this.FontStyle = style;
            this.FontWeight = weight;
            this.FontFaceName = faceName;
        }

        public string FontName { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontWeight FontWeight { get; set; }
        public string FontFaceName { get; set; }
    }
}
