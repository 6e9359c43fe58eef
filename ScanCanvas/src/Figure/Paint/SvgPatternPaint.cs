/*
 * Holds an SVG pattern fill as a paint: tile origin and size, view box, units, a flat list of
 * child shapes and a transform list whose last scale is the zoom factor. Instances come from a
 * parsed SvgPattern, from SVG text through CreateFromSvg, or from ToString output through the
 * internal Parse, which reads back the attributes ToString writes. Zoom rescales the tile and view
 * box by the ratio of new to old zoom. As a plain paint it reports colour 0 and returns itself
 * when asked to parse a colour.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Linq;
using System.Xml.Linq;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.BasicShapes;
using ScanCanvas.Figure.Svg.DataTypes;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Figure.Svg.Transforms;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;

namespace ScanCanvas.Figure.Paint
{
    public class SvgPatternPaint : IPaint
    {
        public double X { get; private set; }

        public double Y { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public ScanCanvas.Structures.Rect ViewBox { get; private set; }

        public SvgPaintUnit Unit { get; private set; }

        public List<ISvgPathData> Children {
            get; private set;
        }

        public SvgTransformCollection Transform {
            get; private set;
        }

        public string Name { get; set; }

        /// <summary>
        /// Id of a pattern defined elsewhere that is drawn instead of this one; null when the paint
        /// holds its own pattern.
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// Fill colours of the pattern as its creator gave them, before any recolouring.
        /// </summary>
        public List<long> OriginalColors { get; private set; }

        /// <summary>
        /// Text form of the pattern cached by subclasses; cleared when what it shows changes.
        /// </summary>
        protected string originalPatternString;

        /// <summary>
        /// Requires the last transform to be an SvgScale; DefaultTransform puts SvgScale(1) there,
        /// so a new paint starts at zoom 1. The setter writes X and Y alike, keeping the zoom
        /// uniform.
        /// </summary>
        public double ZoomScale {
            get {
                var lastScale = Transform.Last() as SvgScale;
                return lastScale.X;
            }

            private set {
                var lastScale = Transform.Last() as SvgScale;
                lastScale.X = value;
                lastScale.Y = value;
            }
        }

        public SvgPatternPaint(SvgPattern pattern)
        {
            this.X = pattern.X;
            this.Y = pattern.Y;
            this.Width = pattern.Width;
            this.Height = pattern.Height;
            this.ViewBox = pattern.ViewBox;
            this.Unit = pattern.Unit;
            // Each tag's parse result is flattened by Ungroup; a tag that parses to null adds
            // nothing.
            this.Children = pattern.TagList.SelectMany(tag => tag.Parse()?.Ungroup() ?? new ISvgPathData[] { }).ToList();
            // DefaultTransform builds a new collection on every read, so each paint owns the
            // scales that Zoom changes.
            this.Transform = DefaultTransform;
        }

        /// <summary>
        /// Leaves OriginalColors null; only the protected constructor sets it.
        /// </summary>
        private SvgPatternPaint(
            double x, double y,
            double width, double height,
            ScanCanvas.Structures.Rect viewBox,
            SvgPaintUnit unit,
            List<ISvgPathData> children,
            SvgTransformCollection transform,
            string name = "")
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.Unit = unit;
            this.ViewBox = viewBox;
            this.Children = children;
            this.Transform = transform;
            this.Name = name;
        }

        protected SvgPatternPaint(
            double x, double y,
            double width, double height,
            ScanCanvas.Structures.Rect viewBox,
            SvgPaintUnit unit,
            List<ISvgPathData> children,
            SvgTransformCollection transform,
            List<long> originalColors,
            string name)
            : this(x, y, width, height, viewBox, unit, children, transform, name)
        {
            this.OriginalColors = originalColors;
        }

        /// <summary>
        /// Reads a paint of this class back from its text form; subclasses read their own form.
        /// </summary>
        protected virtual SvgPatternPaint InnerParse(string str)
        {
            return Parse(str) as SvgPatternPaint;
        }

        public long Color
        {
            get { return 0; }
        }

        public IPaint Parse(long defaultColor)
        {
            return this;
        }

        public override string ToString()
        {
            var vb = ViewBox == null ? "" : string.Format("viewBox=\"{0}\"", ViewBox);
            // Invariant culture writes numbers with a dot, matching the invariant parsing in
            // Parse; the attribute names here are the ones Parse looks up.
            var head = string.Format(CultureInfo.InvariantCulture, "<pattern x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" {4} patternUnits=\"{5}\" patternTransform=\"{6}\" name=\"{7}\">",
                this.X, this.Y, this.Width, this.Height, vb, Unit, Transform, Name);
            // Each child contributes its own ToString text.
            var body = string.Concat(Children);

            return head + body + "</pattern>";
        }

        /// <summary>
        /// x, y, width and height must be present: a missing attribute hands null to double.Parse,
        /// which throws.
        /// </summary>
        internal static IPaint Parse(string str)
        {
            var xml = XElement.Parse(str);
            var x = double.Parse(xml.Attribute("x")?.Value, (NumberStyles.Float), NumberFormatInfo.InvariantInfo);
            var y = double.Parse(xml.Attribute("y")?.Value, (NumberStyles.Float), NumberFormatInfo.InvariantInfo);
            var width = double.Parse(xml.Attribute("width")?.Value, (NumberStyles.Float), NumberFormatInfo.InvariantInfo);
            var height = double.Parse(xml.Attribute("height")?.Value, (NumberStyles.Float), NumberFormatInfo.InvariantInfo);
            var viewbox = SvgViewBox.Parse(xml.Attribute("viewBox")?.Value);
            // A missing patternUnits attribute gives the enum's default value.
            var unit = xml.Attribute("patternUnits")?.Value?.ToEnum(SvgPaintUnit.objectBoundingBox) ?? default(SvgPaintUnit);
            // Only path, image and g elements yield children; anything else is dropped.
            var children = xml.Elements().SelectMany(ParseData).OfType<ISvgPathData>().ToList();
            var transform = SvgTransformConverter.ConvertFrom(xml.Attribute("patternTransform")?.Value);
            var name = xml.Attribute("name")?.Value ?? "";

            return new SvgPatternPaint(x, y, width, height, (ScanCanvas.Structures.Rect)viewbox, unit, children, transform, name);
        }

        private static IEnumerable<ISvgPathData> ParseData(XElement xml)
        {
            switch (xml.Name.ToString())
            {
                case "path":
                    return SvgPathData.Parse(xml).Ungroup();

                case "image":
                    return SvgImageData.Parse(xml).Ungroup();

                case "g":
                    // Groups are recursed into, so nested groups end up flattened into one list.
                    return xml.Elements().SelectMany<XElement, ISvgPathData>(ParseData).ToArray();
                default:
                    return new ISvgPathData[] { };
            }
        }

        public static SvgPatternPaint CreateFromSvg(string svg, ScanCanvas.Structures.Rect rect, string name = "")
        {
            var result = SvgParser.ParseXml(svg);
            var viewbox = result.PathDataList.ViewBox;
            var artboardSize = result.PathDataList.ArtboardSize;

            // Tile size is artboard size over rect size, e.g. a 200×100 artboard in a 100×100 rect
            // gives width 2 and height 1 in bounding-box units.
            var scaleHorizontal = artboardSize.W / rect.Width;
            var scaleVertical = artboardSize.H / rect.Height;

            return new SvgPatternPaint(0, 0,
                scaleHorizontal, scaleVertical, viewbox, SvgPaintUnit.objectBoundingBox, result.PathDataList.SelectMany(d => d.Ungroup()).ToList(), DefaultTransform, name);
        }

        /// <summary>
        /// A pattern one artboard in size, so the drawing is not scaled.
        /// </summary>
        public static SvgPatternPaint CreateFromSvg(string svg, string name)
        {
            var size = SvgParser.ParseXml(svg).PathDataList.ArtboardSize;
            return CreateFromSvg(svg, new ScanCanvas.Structures.Rect(0, 0, size.W, size.H), name);
        }

        private static SvgTransformCollection DefaultTransform {
            get {
                // The middle scale is the value UnitConverter gives for one pixel; keeping exactly
                // three entries with a unit scale last makes Last() the zoom slot.
                var scanDPI = UnitConverter.PixelToDPI96SC(1);
                return new SvgTransformCollection()
                {
                    new SvgScale(1),
                    new SvgScale(scanDPI),
                    new SvgScale(1),
                };
            }
        }

        /// <summary>
        /// Non-positive scales are ignored. Sizes stay proportional to the zoom: width 2 at zoom 1
        /// becomes 6 after Zoom(3), then 3 after Zoom(1.5), since 6 × 1.5 / 3 = 3.
        /// </summary>
        public void Zoom(double scale)
        {
            if (scale <= 0)
            {
                return;
            }

            this.Width *= scale / this.ZoomScale;
            this.Height *= scale / this.ZoomScale;

            // A null view box is left alone; only the tile is scaled then.
            if (this.ViewBox != null)
            {
                this.ViewBox.Width *= scale / ZoomScale;
                this.ViewBox.Height *= scale / ZoomScale;
            }

            // Must come after the resizing, because each ratio above reads the old ZoomScale.
            this.ZoomScale = scale;

        }

        public List<IGrouping<string, SvgPathData>> GetGroupColorList()
        {
            // Only SvgPathData children count; paths whose fills print the same text share a
            // group, and groups keep the order of first appearance.
            return Children.OfType<SvgPathData>().ToList().GroupBy(x => x.Fill.ToString()).Select(x => x).ToList();

        }
    }
}
