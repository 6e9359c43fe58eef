/*
 * Models SVG linear and radial gradients and their colour stops, built either from XML or from
 * already-resolved values. ParseElement reads an element's attributes and stop children, then
 * looks up an xlink:href parent in the definition list. The string-taking constructors resolve
 * each property from the element's own value, else the parent's, else the SVG default. The
 * double-taking constructors, which Clone calls, store their values as given. Gradients yield no
 * drawable path data, and ToString writes the resolved values back as SVG markup.
 */
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ScanCanvas.Figure.Svg.DocumentStructure
{
    /// <summary>
    /// One gradient colour stop, whose colour is already parsed into a numeric value when it is
    /// constructed.
    /// </summary>
    public class SvgGradientStop
    {
        /// <summary>
        /// グラデーションの色の指定座標(0~1)
        /// </summary>
        public double Offset { get; internal set; }

        /// <summary>
        /// グラデーション色
        /// </summary>
        public long Color { get; internal set; }

        public SvgGradientStop(double offset, string color)
        {
            this.Offset = offset;
            // The colour string is parsed through SvgPaint, with 0xFF000000 passed as the
            // fallback, and only the resulting Color is kept.
            this.Color = new SvgPaint(color).Parse(0xFF000000).Color;
        }

        public override string ToString()
        {
            // The invariant culture keeps the offset's decimal point as "." in any current
            // culture, and the colour is written back through ColorPaint.
            return string.Format(CultureInfo.InvariantCulture, @"<stop offset=""{0}"" stop-color=""{1}"" />", Offset, new ColorPaint(this.Color).ToString());
        }
    }

    /// <summary>
    /// Base for both gradient kinds, holding the stops, coordinate unit and spread method they
    /// share.
    /// </summary>
    public abstract class SvgGradientBase : SvgVisualElement
    {
        /// <summary>
        /// グラデーションを適用する座標群
        /// </summary>
        public List<SvgGradientStop> Stops { get; }

        /// <summary>
        /// xyの座標指定の単位
        /// </summary>
        public SvgPaintUnit Unit { get; protected set; }

        /// <summary>
        /// 繰り返し方法はどうするかどうか
        /// </summary>
        public SvgSpreadMethod SpreadMethod { get; protected set; }

        /// <summary>
        /// Inheritance through href works as follows. The parent's stops are used only when this
        /// element has none of its own. Unit and spread fall back to the parent's values, then to
        /// objectBoundingBox and Pad. An attribute that is present is parsed with ToEnum, with the
        /// same defaults passed as its fallback.
        /// </summary>
        protected SvgGradientBase(List<SvgGradientStop> stops, string unit, string spread, SvgGradientBase parent, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(elementProperty, transforms)
        {
            this.Stops = stops.Count == 0 && parent != null ? parent.Stops : stops;
            this.Unit = unit != null ? unit.ToEnum<SvgPaintUnit>(SvgPaintUnit.objectBoundingBox) : (parent?.Unit ?? SvgPaintUnit.objectBoundingBox);
            this.SpreadMethod = spread != null ? spread.ToEnum<SvgSpreadMethod>(SvgSpreadMethod.Pad) : (parent?.SpreadMethod ?? SvgSpreadMethod.Pad);
        }

        protected SvgGradientBase(List<SvgGradientStop> stops, SvgPaintUnit unit, SvgSpreadMethod spread, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(elementProperty, transforms)
        {
            this.Stops = stops;
            this.Unit = unit;
            this.SpreadMethod = spread;
        }

        /// <summary>
        /// Resolves one coordinate from the element's own string converted by SvgUnitConverter,
        /// else the parent's value, else the default. For example, an absent x2 with no parent
        /// gives 1.0.
        /// </summary>
        protected static double ConvertUnitValue(string value, double? parent, double defaultValue)
        {
            return value != null ? SvgUnitConverter.ConvertFrom(value).Value : (parent ?? defaultValue);
        }

        /// <summary>
        /// Gradients are paint definitions, not shapes, so they produce an empty group, which
        /// SvgPathDataGroup.RemoveBlank reduces to nothing.
        /// </summary>
        public override ISvgPathData Parse()
        {
            ISvgPathData[] data = new SvgPathDataGroup[] { };
            return new SvgPathDataGroup(data);
        }

        /// <summary>
        /// Lazily yields the stops among the direct children in document order, skipping children
        /// that are not stops and stops with no colour.
        /// </summary>
        internal static IEnumerable<SvgGradientStop> ParseStops(XElement element)
        {
            foreach (var child in element.Elements())
            {
                if (TryGetStop(child, out SvgGradientStop stop))
                {
                    yield return stop;
                }
            }
        }

        private static bool TryGetStop(XElement element, out SvgGradientStop stop)
        {
            stop = null;

            // Tag names are compared through ToLower, so "Stop" and "STOP" also match.
            if (element.Name.LocalName.ToLower() != "stop")
            {
                return false;
            }

            double offset = SvgUnitConverter.ConvertFrom(element.Attribute("offset")?.Value).Value;
            // 属性辞書からstop-colorを探す
            var colorStr = element.Attribute("stop-color")?.Value;
            // A stop-color attribute takes priority over one given inside the style attribute.
            if (!string.IsNullOrEmpty(colorStr))
            {
                stop = new SvgGradientStop(offset, colorStr);
                return true;
            }
            // なかったら、styleからstop-colorを探す
            var style = element.Attribute("style");
            // With neither a stop-color attribute nor a style attribute, the stop has no colour
            // and is skipped.
            if (style == null)
            {
                return false;
            }
            var styleAttribute = new SvgStyleAttribute(style.Value);
            colorStr = styleAttribute.GetValue("stop-color");
            if (!string.IsNullOrEmpty(colorStr))
            {
                stop = new SvgGradientStop(offset, colorStr);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// 直線・斜めのグラデーションを表現
    /// </summary>
    public class SvgLinearGradient : SvgGradientBase
    {
        public double X1 { get; private set; }

        public double Y1 { get; private set; }

        public double X2 { get; private set; }

        public double Y2 { get; private set; }

        /// <summary>
        /// Each coordinate falls back to the parent's only when the parent is also a linear
        /// gradient. A radial parent contributes stops, unit and spread, but no coordinates. The
        /// defaults, 0,0 to 1,0, give a left-to-right horizontal gradient.
        /// </summary>
        public SvgLinearGradient(string x1, string y1, string x2, string y2, List<SvgGradientStop> stops, string unit, string spread, SvgGradientBase parent, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(stops, unit, spread, parent, elementProperty, transforms)
        {
            SvgLinearGradient p = parent as SvgLinearGradient;
            this.X1 = ConvertUnitValue(x1, p?.X1, 0.0);
            this.Y1 = ConvertUnitValue(y1, p?.Y1, 0.0);
            this.X2 = ConvertUnitValue(x2, p?.X2, 1.0);
            this.Y2 = ConvertUnitValue(y2, p?.Y2, 0.0);
        }

        public SvgLinearGradient(double x1, double y1, double x2, double y2, List<SvgGradientStop> stops, SvgPaintUnit unit, SvgSpreadMethod spread, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(stops, unit, spread, elementProperty, transforms)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
            this.Unit = unit;
            this.SpreadMethod = spread;
        }

        /// <summary>
        /// The clone shares the same Stops list with this gradient, while the element property and
        /// transforms are cloned.
        /// </summary>
        public override SvgVisualElement Clone()
        {
            return new SvgLinearGradient(X1, Y1, X2, Y2, Stops, Unit, SpreadMethod, ElementProperty.Clone(), Transforms.Clone());
        }

        internal static SvgVisualElement ParseElement(XElement element, SvgElementProperty elementProperty, SvgTransformCollection transforms, SvgDefinitionList defs)
        {
            // The element's own transform is parsed and combined with the inherited transforms
            // through AddToFirst. The inherited property is then applied to this element through
            // Apply.
            var snapTransforms = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
            snapTransforms.AddToFirst(transforms);
            var snapElementProperty = elementProperty.Apply(element, defs);

            var x1 = element.Attribute("x1")?.Value;
            var y1 = element.Attribute("y1")?.Value;
            var x2 = element.Attribute("x2")?.Value;
            var y2 = element.Attribute("y2")?.Value;
            var stops = ParseStops(element).ToList();
            var gradientUnits = element.Attribute("gradientUnits")?.Value;
            var spreadMethod = element.Attribute("spreadMethod")?.Value;

            // A parent is found only when the href is already in defs. If the referenced element
            // is not a gradient, the cast gives null and nothing is inherited.
            SvgGradientBase parent = null;
            // 親要素があれば探索
            var xlink = SvgXlinkHrefAttribute.GetValue(element);
            if (xlink != null && defs.Contains(xlink))
            {
                parent = defs.GetElement(xlink) as SvgGradientBase;
            }

            return new SvgLinearGradient(x1, y1, x2, y2, stops, gradientUnits, spreadMethod, parent, snapElementProperty, snapTransforms);
        }

        public override string ToString()
        {
            // Unit and SpreadMethod are written as their enum names, followed by each stop's own
            // markup.
            return string.Concat
            (
                string.Format(CultureInfo.InvariantCulture, @"<linearGradient x1=""{0}"" y1=""{1}"" x2=""{2}"" y2=""{3}"" gradientUnits=""{4}"" spreadMethod=""{5}"">", X1, Y1, X2, Y2, Unit, SpreadMethod),
                string.Concat(Stops),
                "</linearGradient>"
            );
        }

        /// <summary>
        /// Parses with an empty property, transform collection and definition list, so an href in
        /// the markup never resolves to a parent.
        /// </summary>
        internal static SvgLinearGradient Parse(string str)
        {
            return ParseElement(XElement.Parse(str), new SvgElementProperty(), new SvgTransformCollection(), new SvgDefinitionList()) as SvgLinearGradient;
        }
    }

    /// <summary>
    /// 円からのグラデーションを表現
    /// </summary>
    public class SvgRadialGradient : SvgGradientBase
    {
        public double CircleX { get; private set; }

        public double CircleY { get; private set; }

        public double CircleR { get; private set; }

        public double FocusX { get; private set; }

        public double FocusY { get; private set; }

        /// <summary>
        /// FocusX and FocusY default to the resolved centre rather than to a fixed value, so
        /// CircleX and CircleY must be set first. For example, cx="0.3" with no fx and no parent
        /// gives FocusX 0.3.
        /// </summary>
        public SvgRadialGradient(string cx, string cy, string r, string fx, string fy, List<SvgGradientStop> stops, string unit, string spread, SvgGradientBase parent, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(stops, unit, spread, parent, elementProperty, transforms)
        {
            SvgRadialGradient g = parent as SvgRadialGradient;
            this.CircleX = ConvertUnitValue(cx, g?.CircleX, 0.5);
            this.CircleY = ConvertUnitValue(cy, g?.CircleY, 0.5);
            this.CircleR = ConvertUnitValue(r, g?.CircleR, 0.5);
            this.FocusX = ConvertUnitValue(fx, g?.FocusX, this.CircleX);
            this.FocusY = ConvertUnitValue(fy, g?.FocusY, this.CircleY);
        }

        public SvgRadialGradient(double cx, double cy, double r, double fx, double fy, List<SvgGradientStop> stops, SvgPaintUnit unit, SvgSpreadMethod spread, SvgElementProperty elementProperty, SvgTransformCollection transforms) : base(stops, unit, spread, elementProperty, transforms)
        {
            this.CircleX = cx;
            this.CircleY = cy;
            this.CircleR = r;
            this.FocusX = fx;
            this.FocusY = fy;
        }

        /// <summary>
        /// As with the linear form, the clone shares the Stops list.
        /// </summary>
        public override SvgVisualElement Clone()
        {
            return new SvgRadialGradient(CircleX, CircleY, CircleR, FocusX, FocusY, Stops, Unit, SpreadMethod, ElementProperty.Clone(), Transforms.Clone());
        }

        /// <summary>
        /// Follows the same steps as the linear ParseElement, but reads cx, cy, r, fx and fy.
        /// </summary>
        internal static SvgVisualElement ParseElement(XElement element, SvgElementProperty elementProperty, SvgTransformCollection transforms, SvgDefinitionList defs)
        {
            var snapTransforms = SvgTransformConverter.ConvertFrom(element.Attribute("transform")?.Value);
            snapTransforms.AddToFirst(transforms);
            var snapElementProperty = elementProperty.Apply(element, defs);

            var cx = element.Attribute("cx")?.Value;
            var cy = element.Attribute("cy")?.Value;
            var r = element.Attribute("r")?.Value;
            var fx = element.Attribute("fx")?.Value;
            var fy = element.Attribute("fy")?.Value;
            var stops = ParseStops(element).ToList();
            var gradientUnits = element.Attribute("gradientUnits")?.Value;
            var spreadMethod = element.Attribute("spreadMethod")?.Value;

            SvgGradientBase parent = null;
            // 親要素があれば探索
            var xlink = SvgXlinkHrefAttribute.GetValue(element);
            if (xlink != null && defs.Contains(xlink))
            {
                parent = defs.GetElement(xlink) as SvgGradientBase;
            }

            return new SvgRadialGradient(cx, cy, r, fx, fy, stops, gradientUnits, spreadMethod, parent, snapElementProperty, snapTransforms);
        }

        public override string ToString()
        {
            return string.Concat
            (
                string.Format(CultureInfo.InvariantCulture, @"<radialGradient cx=""{0}"" cy=""{1}"" r=""{2}"" fx=""{3}"" fy=""{4}"" gradientUnits=""{5}"" spreadMethod=""{6}"">", CircleX, CircleY, CircleR, FocusX, FocusY, Unit, SpreadMethod),
                string.Concat(Stops),
                "</radialGradient>"
            );
        }

        /// <summary>
        /// The empty definition list means an href here is never resolved.
        /// </summary>
        internal static SvgRadialGradient Parse(string str)
        {
            return ParseElement(XElement.Parse(str), new SvgElementProperty(), new SvgTransformCollection(), new SvgDefinitionList()) as SvgRadialGradient;
        }
    }
}
