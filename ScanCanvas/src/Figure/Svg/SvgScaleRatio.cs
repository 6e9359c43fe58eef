/*
 * Computes the factor that scales a whole SVG drawing, taken from the first document comment or
 * else from the root's width against its viewBox width.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using ScanCanvas.Figure.Svg.DataTypes;


namespace ScanCanvas.Figure.Svg
{
    public class SvgScaleRatio
    {
        /// <summary>
        /// Comment markers are checked before any attribute, so a match fixes the ratio whatever
        /// the size. A missing width, height or viewBox, an unparsable width, or fewer than three
        /// viewBox numbers yields 1.
        /// </summary>
        public static double GetScaleRatio(XElement svg, string commentNode)
        {
            if (IsAdobeIllustrator(commentNode))
            {
                return 4.0d / 3;    // 1.3333333333333333
            }
            if (IsInkscape(commentNode))
            {
                return 16d / 15;     // 1.0666666666666667
            }
            var widthStr = svg.Attribute("width")?.Value?.Trim();
            var heightStr = svg.Attribute("height")?.Value.Trim();
            var viewBox = svg.Attribute("viewBox")?.Value.Trim();
            if (string.IsNullOrEmpty(widthStr) || string.IsNullOrEmpty(heightStr) || string.IsNullOrEmpty(viewBox))
            {
                return 1.0;
            }

            SvgUnit widthUnit;
            try
            {
                widthUnit = SvgUnitConverter.ConvertFrom(widthStr);
                if (widthUnit.IsEmpty) return 1.0;
            }
            catch
            {
                return 1.0;
            }
            double widthMm = widthUnit.Value;
            // Width is converted to millimetres; units not listed count as pixels at 96 per inch.
            switch (widthUnit.Type)
            {
                case SvgUnitType.Pixel:
                    // inkscapeでエクスポートしたSVGに使われる。
                    widthMm *= 25.4f / 96f;
                    break;
                case SvgUnitType.Inch:
                    widthMm *= 25.4f;
                    break;
                case SvgUnitType.Centimeter:
                    widthMm *= 10;
                    break;
                case SvgUnitType.Point:
                    widthMm *= 25.4f / 72f;
                    break;
                case SvgUnitType.Millimeter:
                    break;
                default:
                    widthMm *= 25.4f / 96f;
                    break;
            }
            var viewBoxValues = viewBox.Split(new[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);
            if (viewBoxValues.Length < 3) return 1.0;
            float width;
            if (!float.TryParse(viewBoxValues[2], NumberStyles.Float, CultureInfo.InvariantCulture, out width))
            {
                return 1.0;
            }

            // Example: width "96px" with viewBox "0 0 96 96" gives 25.4 mm, and 25.4 / 96 × 100 ×
            // 0.96 / 25.4 is about 1; width "100mm" with viewBox width 100 gives about 3.78.
            // Height is only checked for presence.
            return widthMm / width * 100d * 0.96f / 25.4f;
        }

        private static bool IsInkscape(string commentNode)
        {
            return commentNode.Contains("Inkscape");
        }

        private static bool IsAdobeIllustrator(string commentNode)
        {
            return commentNode.Contains("Adobe Illustrator");
        }
    }
}
