/*
 * Represents an alignment mark as a set of corner points read from the polygon children of an SVG
 * element. ParseElement collects and converts the points, and Parse accepts the mark only when
 * exactly four were found. X1–Y2 give the bounding box of whatever points are held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Geometry;

namespace ScanCanvas.Figure.Svg.PathData
{
    /// <summary>
    /// SVGのアライメントマークです。
    /// </summary> 
    public sealed class SvgAlignMark : SvgVisualElement, ISvgPathData
    {
        /// <summary>
        /// SVGのアライメントマークのパス型の名前を取得します。
        /// </summary>
        public const string Name = "ScanNCut Link R1_R4";

        /// <summary>
        /// 構成点を取得します。
        /// </summary>
        public IList<Point2D> Points;

        /// <summary>
        /// SVGのアライメントマークを初期化します。
        /// </summary>
        /// <param name="points">構成点</param>
        public SvgAlignMark(IList<Point2D> points)
            : base(new SvgElementProperty(), new SvgTransformCollection())
        {
            Points = points;
        }

        /// <summary>
        /// SVGのアライメントマークのパスデータを解析します。
        /// </summary>
        /// <returns>解析後の新しいパスデータ。解析できない場合は null</returns>
        public override ISvgPathData Parse()
        {
            // Any other count, such as two polygons of three points each giving six, makes the
            // mark unusable, and null is returned.
            if(Points.Count != 4) return null;
            return this;
        }

        /// <summary>
        /// SVGのアライメントマーク全体の方形の左上のX座標を取得します。
        /// </summary>
        public double X1 => Points.Select(p => p.X).Min();
        /// <summary>
        /// SVGのアライメントマーク全体の方形の右下のX座標を取得します。
        /// </summary>
        public double X2 => Points.Select(p => p.X).Max();
        /// <summary>
        /// SVGのアライメントマーク全体の方形の左上のY座標を取得します。
        /// </summary>
        public double Y1 => Points.Select(p => p.Y).Min();
        /// <summary>
        /// SVGのアライメントマーク全体の方形の右下のY座標を取得します。
        /// </summary>
        public double Y2 => Points.Select(p => p.Y).Max();

        /// <summary>
        /// 自要素を複製します。
        /// </summary>
        /// <returns>自要素の複製</returns>
        public override SvgVisualElement Clone() => new SvgAlignMark(Points);

        /// <summary>
        /// Points are taken from polygon children only, in document order, and are concatenated
        /// across polygons; other children are skipped.
        /// </summary>
        public static SvgAlignMark ParseElement(XElement element, SvgTransformCollection transforms)
        {
            var pointsValue = new List<Point2D>();
            foreach(var child in element.Elements())
            {
                if(child.Name.LocalName == "polygon")
                {
                    // A polygon without a points attribute makes Attribute return null, so reading
                    // Value throws.
                    var values = SvgUnitCollectionConverter.ConvertFrom(child.Attribute("points").Value)
                        .Select(p => p.Value)
                        .ToList();
                    // Even-indexed numbers are X and odd-indexed numbers are Y; Zip stops at the
                    // shorter list, so an odd trailing number is dropped. Each pair is transformed
                    // by the element's transform matrix in pixel space and then converted with
                    // UnitConverter.PixelToSC. For example, "0 0 10 0 10 10 0 10" gives four
                    // points.
                    var points = values.Where((p, i) => i % 2 == 0)
                        .Zip(values.Where((p, i) => i % 2 == 1), (x, y) => new Point2D(x, y).TransformBy(transforms.Matrix))
                        .Select(p => new Point2D(UnitConverter.PixelToSC(p.X), UnitConverter.PixelToSC(p.Y)));
                    pointsValue.AddRange(points);
                }
            }
            return new SvgAlignMark(pointsValue);
        }


        /// <summary>
        /// Returns the mark itself as the only element; Ungroup does the same.
        /// </summary>
        public ISvgPathData[] RemoveBlank()
        {
            return new ISvgPathData[1] {this};
        }

        public ISvgPathData[] Ungroup()
        {
            return new ISvgPathData[1] {this};
        }
    }
}
