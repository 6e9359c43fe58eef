using System;
using System.Collections.Generic;
using System.Linq;
using FCM.Core;
using RenveLor.Core.Models;
using RenveLor.Core.Services;
using RenveLor.Core.ViewModels;
using ScanCanvas;
using ScanCanvas.Figure;
using ScanCanvas.Rhinestone;
using ScanCanvas.Structures;
using ScanCanvas.UIOperationImplementer;
using SkiaSharp;
using Tests.Doubles;
using Tests.Headless;
using Xunit;
using Resources = RenveLor.Resources.Strings.Resources;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;

namespace Tests
{
    /// <summary>
    /// The jobs done by the maker's shape engine (a stand-in here): offset lines and rhinestones
    /// through the entry points ScanCanvas calls them from, image tracing through its dialog. Lengths on
    /// the canvas are SC units, 100 to the millimetre.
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
        public void ImageTraceDialogPutsAFilledDiscOnTheCanvasAsOneClosedOutlineOfItsSize()
        {
            var canvas = CoreServices.LoadedCanvas();
            // A black disc 80 pixels across at (40, 30) on a white 200 x 150 PNG of 96 dpi.
            byte[] png;
            using (var bitmap = new SKBitmap(200, 150))
            {
                using (var c = new SKCanvas(bitmap))
                using (var paint = new SKPaint() { Color = SKColors.Black, IsAntialias = true })
                {
                    c.Clear(SKColors.White);
                    c.DrawCircle(80, 70, 40, paint);
                }
                png = bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
            // The platform's image service reads the file and its header.
            var images = CoreServices.Images;
            images.Answers["ReadImageByteData"] = a => png;
            images.Answers["GetImageByteDataForImageTrace"] = a => a[0];
            images.Answers["GetImageSizeAndDpi"] = a => (new DoubleSize(200, 150), new Dpi(96, 96));
            images.Answers["GetImageInfo"] = a => { a[1] = 200; a[2] = 150; a[3] = 96f; a[4] = 96f; a[5] = ImageType.PNG; return true; };
            images.Answers["GetScaleForImageTrace"] = a => 1.0;
            try
            {
                using var dialog = new ImageTraceDialogViewModel((IBaseDialogService)(object)CoreServices.Dialogs, "disc.png", canvas);
                var trace = dialog.ImageTraceCanvasViewModel;
                trace.CreateManager = () => trace.AddNewManager(new HeadlessCanvasCreator(), new HeadlessDependencyInjectionService(),
                    new UnitVec2(6, 12, Unit.mm), DrawableViewModel.ManagerType.ImageTrace);
                trace.ViewLoadedCommand.Execute(null);

                // The dialog previews the trace once its canvas is up, and its button then reads OK.
                Assert.True(SpinWait.SpinUntil(() => dialog.OKPreviewButtonTitle == Resources.BUTTON_TITLE_OK, 10000));
                dialog.OKPreviewCommand.Execute(null);

                // 80 pixels of 96 dpi are 2116.7 SC units; the disc lies where it was in the image,
                // from the point where new shapes go (within a pixel, 26.5 units).
                var disc = Assert.IsAssignableFrom<IFreeForm>(Assert.Single(canvas.CanvasManager.LayerManager.Selected.Items.Items));
                Assert.True(Assert.Single(disc.Figure.ActualFigures.Figures).Closed);
                var bounds = disc.ObjFrame.Bounds;
                var origin = canvas.CanvasManager.CanvasManager.OriginForAdd;
                Assert.Equal(new[] { 1058.3, 793.8, 2116.7, 2116.7 }, new[] { bounds.Left - origin.X, bounds.Top - origin.Y, bounds.Width, bounds.Height }, new NearComparer(26));
            }
            finally
            {
                images.Answers.Clear();
            }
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
