using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using Xunit;
using Unit = ScanCanvas.Geometry.UnitConverter.Unit;

namespace Tests
{
    /// <summary>
    /// The engine's foundation: units, geometry and the SVG reader.
    /// </summary>
    public class ScanCanvasFoundationTests
    {
        [Fact]
        public void UnitConversionsMeetAtOneInchAndRoundTrip()
        {
            UnitConverter.Init();
            // One inch is 25.4 mm, 2540 SC and 96 device-independent pixels.
            Assert.Equal(2540, UnitConverter.MMToSC(25.4), 9);
            Assert.Equal(2540, 1.0.ToSC(Unit.Inch), 9);
            Assert.Equal(2540, UnitConverter.PixelToSC(96), 9);
            Assert.Equal(25.4, UnitConverter.ToMM(96, Unit.PX), 9);
            foreach (var unit in new[] { Unit.mm, Unit.inch, Unit.Pixel, Unit.SC })
            {
                Assert.Equal(12.5, UnitConverter.FromSC(UnitConverter.ToSC(12.5, unit), unit), 9);
            }
            // The spellings of one unit are the same unit.
            Assert.Equal(Unit.MM, Unit.Milimeter);
        }

        [Fact]
        public void RotatedRectangleBoundsGrowAroundTheCentre()
        {
            // A 10 by 20 rectangle turned 90 degrees about its centre becomes 20 by 10; at 45
            // degrees its bounds are (10+20)/sqrt(2) wide.
            var turned = new Rect(0, 0, 10, 20).Rotate(90);
            Assert.Equal(new[] { -5.0, 5, 15, 15 }, new[] { turned.Left, turned.Top, turned.Right, turned.Bottom }, new RoundedComparer());
            Assert.Equal(30 / System.Math.Sqrt(2), new Rect(0, 0, 10, 20).Rotate(45).Width, 9);
        }

        private class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-9;
            public int GetHashCode(double obj) => 0;
        }
    }
}
