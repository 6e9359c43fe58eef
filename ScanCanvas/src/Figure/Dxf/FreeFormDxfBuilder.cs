using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.UnionDivide;
using ScanCanvas.Geometry;

namespace ScanCanvas.Figure.Dxf
{
    /// <summary>
    /// Builds free forms from a DXF file: DXFConverter turns its entities into SVG paths (100 units
    /// per drawing unit, Y up turned to Y down), and the SVG import of FreeFormBuilder makes the
    /// shapes, scaled so that a drawing unit is getScale() millimetres.
    /// </summary>
    internal static class FreeFormDxfBuilder
    {
        /// <param name="manager">manager</param>
        /// <param name="dxf">dxfファイルのバイト配列</param>
        /// <param name="getScale">millimetres per drawing unit; asked only when the file holds shapes, 0 or less cancels</param>
        public static SvgBuildResult Build(IManager manager, byte[] dxf, Func<double> getScale)
        {
            SVGCommandHeader header;
            List<SVGElement> elems;
            try
            {
                using (var reader = new StreamReader(new MemoryStream(dxf)))
                {
                    new DXFConverter().DXFConvert(reader, out header, out elems);
                }
            }
            catch (Exception)
            {
                // A file the reader cannot follow imports as one without shapes.
                return new SvgBuildResult(new IScanCanvasObject[0], SvgParseResult.SvgParseError.NoElement);
            }
            if (!header.bSuccess)
            {
                return new SvgBuildResult(new IScanCanvasObject[0], SvgParseResult.SvgParseError.NoElement);
            }
            var scale = getScale();
            if (!(scale > 0))
            {
                return new SvgBuildResult(new IScanCanvasObject[0], SvgParseResult.SvgParseError.None);
            }

            // The paths are in SC units per millimetre of drawing unit; the SVG import reads 96 dpi pixels.
            var paths = elems.SelectMany(e => e.ExpandGroup((SVGGroupAttr g) => g.elements)).OfType<SVGPathAttr>();
            var svg = string.Format(CultureInfo.InvariantCulture, "<svg><g transform=\"scale({0})\">{1}</g></svg>",
                scale / UnitConverter.PixelToDPI96SC(1.0), string.Concat(paths.Select(p => p.ToSVGPathString())));
            var result = FreeFormBuilder.BuildFromSvg(manager, svg);
            // Text, images and other entities the converter leaves out (ErrS08) are reported as a tag warning.
            if (header.message == "ErrS08")
            {
                return new SvgBuildResult(result.FreeForms.ToArray<IScanCanvasObject>(), SvgParseResult.SvgParseError.TagWarn);
            }
            return result;
        }
    }
}
