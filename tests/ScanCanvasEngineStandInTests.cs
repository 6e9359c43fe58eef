using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FCM.Core;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Figure.UnionDivide;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using ScanCanvas.UIOperationImplementer;
using SkiaSharp;
using Tests.Headless;
using Xunit;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;

namespace Tests
{
    /// <summary>
    /// The stand-ins for the maker's engines (shape engine, DXF reader, image tracer), through the
    /// entry points 006 calls them from. Lengths on the canvas are SC units, 100 to the millimetre.
    /// </summary>
    [Collection("ScanCanvas Global")]
    public class ScanCanvasEngineStandInTests
    {
        public ScanCanvasEngineStandInTests()
        {
            // A new canvas reads its mats through the FCM library.
            FcmDllImplementer.Instance = new ManagedFcmLibrary();
        }

        [Theory]
        [InlineData(OffsetDirection.Outward, OffsetCornerType.Bevel, 2400, 0)]
        [InlineData(OffsetDirection.Outward, OffsetCornerType.Round, 2400, 83)]
        [InlineData(OffsetDirection.Inward, OffsetCornerType.Round, 1600, 0)]
        public void SquareOffsetLiesTheSpacingAwayWithTheCornersAsked(OffsetDirection direction, OffsetCornerType corner, double size, double cornerGap)
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            var square = AddShape(manager, "M0,0 L2000,0 L2000,2000 L0,2000 Z");
            manager.SelectionManager.Select(square);

            var result = FreeFormOffsetLineImplementer.CreateOffsetLine(manager, 200, direction, false, OffsetSelectedOriginalLine.None, corner, new FreeFormOffsetLineParams());

            Assert.True(result.Success);
            var outline = Assert.Single(result.Target);
            var bounds = outline.ObjFrame.Bounds;
            Assert.Equal(size, bounds.Width, 0);
            Assert.Equal(size, bounds.Height, 0);
            Assert.Equal(1000, bounds.CenterX, 0);
            // A sharp corner has a point on the corner of the bounds; a round one stays
            // 2 mm * (sqrt 2 - 1) inside it. An inward offset of a square keeps its corners sharp.
            var nearest = Points(outline).Min(p => Math.Sqrt((p.X - bounds.Left) * (p.X - bounds.Left) + (p.Y - bounds.Top) * (p.Y - bounds.Top)));
            Assert.InRange(nearest, cornerGap - 3, cornerGap + 3);
        }

        [Fact]
        public void StonesAlongACircleKeepTheStoneSizeAndSpacing()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            // A circle of radius 20 mm from four Beziers.
            var k = 2000 * 0.5523;
            var circle = AddShape(manager, FormattableString.Invariant(
                $"M2000,0 C2000,{k} {k},2000 0,2000 C{-k},2000 -2000,{k} -2000,0 C-2000,{-k} {-k},-2000 0,-2000 C{k},-2000 2000,{-k} 2000,0 Z"));
            var param = new RhinestoneArrrangementParam() { ArrangeType = RhinestoneManager.ArrangementPatterns.AlongLine, RhinestoneSizeSS = 10, AlongLineSpacing = 50 };

            var result = new FreeFormRhinestoneBuilder(manager).Build(new[] { circle }, param);

            Assert.True(result.Success);
            // SS10 cuts 3.6 mm circles; with a 0.5 mm gap the centres are at least 4.1 mm apart,
            // so as many fit round the circle as 4.1 mm chords do.
            var diameter = RhinestoneManager.Instance.GetRhinestoneDiameter(10);
            var pitch = diameter + 50;
            var stones = result.Target.Select(s => s.ObjFrame.Bounds).ToList();
            Assert.Equal((int)Math.Floor(Math.PI / Math.Asin(pitch / 4000.0)), stones.Count);
            Assert.All(stones, s => Assert.Equal(diameter, s.Width, 0));
            var centres = stones.Select(s => s.CenterPoint).OrderBy(c => Math.Atan2(c.Y - circle.ObjFrame.Bounds.CenterY, c.X - circle.ObjFrame.Bounds.CenterX)).ToList();
            var gaps = centres.Select((c, i) => Distance(c, centres[(i + 1) % centres.Count])).ToList();
            Assert.All(gaps, gap => Assert.InRange(gap, pitch, pitch * 1.05));
            Assert.InRange(gaps.Max() - gaps.Min(), 0, 5);
        }

        [Fact]
        public void DxfOfEachEntityKindImportsWithItsExtentInMillimetres()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            // Drawing units are millimetres (scale 1). LINE (0,0)-(100,0); ARC round (50,50) of
            // radius 50 from 0 to 180 degrees (top at y 100); CIRCLE round (150,50) of radius 20;
            // LWPOLYLINE box from y -20 to -10, x 0 to 200; SPLINE one cubic span from (200,0) to
            // (260,0), its controls at y 40 (top at y 30). Extent: 260 by 120 mm.
            var pairs = new List<object>
            {
                0, "SECTION", 2, "ENTITIES",
                0, "LINE", 8, "0", 10, 0, 20, 0, 11, 100, 21, 0,
                0, "ARC", 8, "0", 10, 50, 20, 50, 40, 50, 50, 0, 51, 180,
                0, "CIRCLE", 8, "0", 10, 150, 20, 50, 40, 20,
                0, "LWPOLYLINE", 8, "0", 90, 4, 70, 1, 10, 0, 20, -20, 10, 200, 20, -20, 10, 200, 20, -10, 10, 0, 20, -10,
                0, "SPLINE", 8, "0", 70, 8, 71, 3, 72, 8, 73, 4, 40, 0, 40, 0, 40, 0, 40, 0, 40, 1, 40, 1, 40, 1, 40, 1,
                10, 200, 20, 0, 10, 220, 20, 40, 10, 240, 20, 40, 10, 260, 20, 0,
                0, "ENDSEC", 0, "EOF"
            };
            var dxf = new StringBuilder();
            for (int i = 0; i < pairs.Count; i += 2)
            {
                dxf.Append(pairs[i]).Append('\n').Append(Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture)).Append('\n');
            }

            var result = FreeFormBuilder.BuildFromDxf(manager, Encoding.ASCII.GetBytes(dxf.ToString()), () => 1.0);

            var bounds = result.FreeForms.Select(f => f.ObjFrame.Bounds).ToList();
            Assert.Equal(5, bounds.Count);
            Assert.Equal(26000, bounds.Max(b => b.Right) - bounds.Min(b => b.Left), 0);
            Assert.Equal(12000, bounds.Max(b => b.Bottom) - bounds.Min(b => b.Top), 0);
        }

        [Fact]
        public void FilledDiscTracesToOneClosedPathOfItsSize()
        {
            var manager = HeadlessDependencyInjectionService.CreateManager();
            byte[] png;
            using (var bitmap = new SKBitmap(200, 150))
            {
                using (var canvas = new SKCanvas(bitmap))
                using (var paint = new SKPaint() { Color = SKColors.Black, IsAntialias = true })
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawCircle(80, 70, 40, paint);
                }
                png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
            var engine = new ShapeEngineC()
            {
                m_imageFileBin = png,
                m_mask_w = 200,
                m_mask_h = 150,
                m_cluster_count = 2,
                m_type = 2,
                m_IsRemoveBG = true
            };
            var elems = new List<SVGPathAttr>();

            Assert.True(engine.ImageTraceInterFace(ref elems, false, true, out var error), error?.ToString());
            var disc = Assert.Single(new FreeFormImageTraceBuilder(manager).ImageTraceBuild(manager, elems));

            // The paths are in image pixels: the disc is 80 pixels across, at (40, 30).
            var figure = Assert.Single(disc.Figure.ActualFigures.Figures);
            Assert.True(figure.Closed);
            var bounds = disc.ObjFrame.Bounds;
            Assert.Equal(new[] { 40.0, 30, 80, 80 }, new[] { bounds.Left, bounds.Top, bounds.Width, bounds.Height }, new NearComparer(1));
        }

        [Fact]
        public void CutOutOfAPlainImageFailsAndHandsBackItsPolygon()
        {
            byte[] png;
            using (var bitmap = new SKBitmap(60, 40))
            {
                bitmap.Erase(SKColors.LightGray);
                png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
            var engine = new ShapeEngineC() { m_FOTImageFileBin = png, m_FOTSmoothParam = 2 };
            float[] x = { 10, 50, 50, 10 }, y = { 5, 5, 35, 35 };
            engine.InitFOTBasicMaskPoints(ref x, ref y);
            var elems = new List<SVGPathAttr>();

            // Nothing inside the polygon stands out from its edge: the cut-out (graph cut) fails,
            // and the trace hands back the polygon itself.
            Assert.False(engine.EnhanceImageTraceInterFace(ref elems, null, false, out var graphCutFailed, out var error));
            Assert.True(graphCutFailed);
            Assert.Null(error);
            Assert.Equal("M10,5 L50,5 L50,35 L10,35 Z ", Assert.Single(elems).d);
        }

        /// <summary>
        /// A shape from SVG path data in SC units, added where the data puts it.
        /// </summary>
        private static IFreeForm AddShape(Manager manager, string d)
        {
            var freeForm = FreeFormBuilder.BuildFromSvgPathData(manager, d, 0, 0xFF_00_00_00, 1);
            var centre = freeForm.ObjFrame.Bounds.CenterPoint;
            manager.AddFreeForm(freeForm, centre.X, centre.Y, Unit.sc, null);
            return freeForm;
        }

        private static IEnumerable<DoublePoint> Points(IFreeForm freeForm)
        {
            return freeForm.Figure.ActualFigures.Figures.SelectMany(f => f.Items).Select(item => item.StartPoint);
        }

        private static double Distance(DoublePoint p, DoublePoint q)
        {
            return Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y));
        }

        private class NearComparer : IEqualityComparer<double>
        {
            private readonly double mTolerance;

            public NearComparer(double tolerance) => mTolerance = tolerance;

            public bool Equals(double x, double y) => Math.Abs(x - y) <= mTolerance;

            public int GetHashCode(double obj) => 0;
        }
    }
}
