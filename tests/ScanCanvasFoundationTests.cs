using System.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The engine's foundation: units, geometry and the SVG reader.
    /// </summary>
    public class ScanCanvasFoundationTests
    {
        [Fact]
        public void RotatedRectangleBoundsGrowAroundTheCentre()
        {
            // A 10 by 20 rectangle turned 90 degrees about its centre becomes 20 by 10; at 45
            // degrees its bounds are (10+20)/sqrt(2) wide.
            var turned = new Rect(0, 0, 10, 20).Rotate(90);
            Assert.Equal(new[] { -5.0, 5, 15, 15 }, new[] { turned.Left, turned.Top, turned.Right, turned.Bottom }, new RoundedComparer());
            Assert.Equal(30 / System.Math.Sqrt(2), new Rect(0, 0, 10, 20).Rotate(45).Width, 9);
        }

        [Fact]
        public void PointOnAClosedOutlineOfZeroLengthIsItsOnlyPoint()
        {
            var dot = PathSegmentCollection.FromPoints(new[] { new DoublePoint(5, 5), new DoublePoint(5, 5) });

            var found = System.Threading.Tasks.Task.Run(() => dot.GetPointAndAngle(0));

            Assert.True(found.Wait(5000));
            Assert.Equal(new DoublePoint(5, 5).ToString(), found.Result.Item1.ToString());
        }

        // 100 by 50 mm, one user unit a millimetre: a closed path of a line, a cubic and a half-circle
        // arc, and a group moved 50 mm right holding a rectangle and a circle.
        private const string Drawing =
            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"100mm\" height=\"50mm\" viewBox=\"0 0 100 50\">" +
            "<path d=\"M10 10 L30 10 C40 10 40 30 30 30 A10 10 0 0 1 10 30 Z\"/>" +
            "<g transform=\"translate(50,0)\"><rect x=\"0\" y=\"0\" width=\"20\" height=\"10\"/><circle cx=\"30\" cy=\"30\" r=\"5\"/></g>" +
            "</svg>";

        [Fact]
        public void SvgInMillimetresGivesItsElementsSegmentsAndBounds()
        {
            UnitConverter.Init();
            var result = SvgParser.ParseXml(Drawing);
            Assert.Equal(SvgParseResult.SvgParseError.None, result.Error);
            // The parser works in 96 dpi pixels; the artboard is 100 by 50 mm, i.e. 10000 by 5000 SC.
            Assert.Equal(10000, result.PathDataList.ArtboardSize.W, 3);
            Assert.Equal(5000, result.PathDataList.ArtboardSize.H, 3);
            var shapes = result.PathDataList.Ungroup().OfType<SvgPathData>().ToList();
            Assert.Equal(3, shapes.Count);

            var path = Assert.Single(shapes[0].Segments.Figures);
            Assert.True(path.Closed);
            // The arc is drawn as two quarter-circle curves; the close adds the line back up.
            Assert.Equal(new[] { typeof(Line), typeof(Bezier), typeof(Bezier), typeof(Bezier), typeof(Line) },
                path.Items.Select(seg => seg.GetType()));

            // The cubic reaches x = 37.5 mm and the arc bulges down to y = 40 mm; the group moves
            // the rectangle and the circle 50 mm right.
            AssertBounds(10, 10, 37.5, 40, shapes[0].Segments.Bounds);
            AssertBounds(50, 0, 70, 10, shapes[1].Segments.Bounds);
            AssertBounds(75, 25, 85, 35, shapes[2].Segments.Bounds);
        }

        [Fact]
        public void UnreadableSvgReportsItsError()
        {
            var broken = SvgParser.ParseXml("<svg><path d=\"M0 0 L10 10\"></svg>");
            Assert.Equal(SvgParseResult.SvgParseError.XmlError, broken.Error);
            Assert.Empty(broken.PathDataList);
            // Path data that cannot be read drops its element: alone it is an error, beside a
            // readable element a warning.
            Assert.Equal(SvgParseResult.SvgParseError.TagError, SvgParser.ParseXml("<svg><path d=\"M0 0 L x 1\"/></svg>").Error);
            var partly = SvgParser.ParseXml("<svg><path d=\"M0 0 L x 1\"/><path d=\"M0 0 L10 10\"/></svg>");
            Assert.Equal(SvgParseResult.SvgParseError.TagWarn, partly.Error);
            Assert.Single(partly.PathDataList);
        }

        private static void AssertBounds(double left, double top, double right, double bottom, Rect px)
        {
            // Millimetres to the parser's 96 dpi pixels.
            var k = 96 / 25.4;
            Assert.Equal(new[] { left * k, top * k, right * k, bottom * k }, new[] { px.Left, px.Top, px.Right, px.Bottom }, new RoundedComparer(1e-3));
        }

        private class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            private readonly double mTolerance;
            public RoundedComparer(double tolerance = 1e-9) { mTolerance = tolerance; }
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < mTolerance;
            public int GetHashCode(double obj) => 0;
        }
    }
}
