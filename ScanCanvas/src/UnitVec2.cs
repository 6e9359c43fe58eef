using ScanCanvas.Geometry;

namespace ScanCanvas
{
    /// <summary>
    /// A pair of lengths (X, Y) with their unit, such as the margins around the canvas view.
    /// </summary>
    public class UnitVec2
    {
        /// <summary>Gets the horizontal length.</summary>
        public double X { get; }

        /// <summary>Gets the vertical length.</summary>
        public double Y { get; }

        /// <summary>Gets the unit of both lengths.</summary>
        public UnitConverter.Unit Unit { get; }

        /// <summary>
        /// Creates the pair.
        /// </summary>
        public UnitVec2(double x, double y, UnitConverter.Unit unit)
        {
            X = x;
            Y = y;
            Unit = unit;
        }
    }
}
