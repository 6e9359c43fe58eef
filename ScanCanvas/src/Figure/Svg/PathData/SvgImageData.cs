/*
 * Holds a raster image placed in an SVG figure: its position, size, preserveAspectRatio setting,
 * transform matrix and base64 image data. RemoveBlank discards images of zero width or height.
 * ToString writes the data back as an image element with a data URI.
 */
using MathNet.Numerics.LinearAlgebra;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.DocumentStructure;
using ScanCanvas.Figure.Svg.Transforms;
using System.Globalization;
using System.Xml.Linq;

namespace ScanCanvas.Figure.Svg.PathData
{
    public class SvgImageData : AbstractSvgPathData
    {
        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }

        public string Base64Image { get; }

        public SvgPreserveAspectRatio PreserveAspectRatio { get; }

        public Matrix<double> Transform { get; }

        public SvgImageData(string base64Image, double x, double y, double width, double height, SvgPreserveAspectRatio preserveAspectRatio, Matrix<double> transform, SvgVisualElement el) : base(el)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.Base64Image = base64Image;
            this.PreserveAspectRatio = preserveAspectRatio;
            this.Transform = transform;
        }

        public override ISvgPathData[] RemoveBlank()
        {
            // 大きさが0の場合は空配列を返す
            if (Width == 0 || Height == 0)
            {
                return new ISvgPathData[0];
            }
            ISvgPathData[] data = new SvgImageData[] { this };
            return data;
        }

        public override string ToString()
        {
            // The transform is written through SvgMatrix, and the href always labels the data as
            // image/png.
            return string.Format(CultureInfo.InvariantCulture, @"<image x=""{0}"" y=""{1}"" width=""{2}"" height=""{3}"" preserveAspectRatio=""{4}"" transform=""{5}"" href=""data:image/png;base64,{6}""/>", X, Y, Width, Height, PreserveAspectRatio, new SvgMatrix(this.Transform), this.Base64Image);
        }
        /// <summary>
        /// Builds the element through SvgImage.ParseElement with an empty property, transform
        /// collection and definition list, then turns it into path data with Parse.
        /// </summary>
        internal static ISvgPathData Parse(XElement xml)
        {
            return SvgImage.ParseElement(xml, new SvgElementProperty(), new SvgTransformCollection(), new SvgDefinitionList()).Parse();
        }
    }
}
