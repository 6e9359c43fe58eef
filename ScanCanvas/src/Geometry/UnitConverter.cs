using System;
using ScanCanvas.Structures;

namespace ScanCanvas.Geometry
{
    /// <summary>
    /// Converts lengths between the engine's SC unit and millimetres, inches and pixels. One SC is
    /// 1/100 mm, the same unit as the cut file's coordinates, so 1 inch is 2540 SC.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Length units. The parts spell them in several ways; the spellings are aliases of the
        /// four units.
        /// </summary>
        public enum Unit
        {
            /// <summary>The engine's unit, 1/100 mm.</summary>
            sc,
            /// <summary>Millimetre.</summary>
            mm,
            /// <summary>Inch, 25.4 mm.</summary>
            inch,
            /// <summary>Pixel at the DPI set by <see cref="Init"/>.</summary>
            Pixel,
            SC = sc, Point = sc, pt = sc, Percent = sc, SpotColor = sc,
            MM = mm, Milimeter = mm, Millimeter = mm, Millimeters = mm, MillionMeter = mm,
            Inch = inch, INCH = inch,
            PX = Pixel, Centimeter = Pixel,
        }

        private const double SCPerMM = 100;
        private const double MMPerInch = 25.4;

        /// <summary>
        /// Pixels per inch used for <see cref="Unit.Pixel"/>.
        /// </summary>
        private static double sPixelDpi = 96;

        /// <summary>
        /// Sets the pixels per inch of the display; device-independent pixels are 96 to the inch.
        /// </summary>
        public static void Init(double pixelDpi = 96)
        {
            sPixelDpi = pixelDpi;
        }

        /// <summary>Millimetres to SC.</summary>
        public static double MMToSC(this double mm) => mm * SCPerMM;

        /// <summary>SC to millimetres.</summary>
        public static double SCToMM(double sc) => sc / SCPerMM;

        /// <summary>Pixels at the display DPI to SC.</summary>
        public static double PixelToSC(double pixel) => PixelToSC(pixel, sPixelDpi);

        /// <summary>Pixels at the given DPI to SC.</summary>
        public static double PixelToSC(double pixel, double dpi) => MMToSC(pixel * MMPerInch / dpi);

        /// <summary>A size in pixels at the display DPI to SC.</summary>
        public static DoubleSize PixelToSC(DoubleSize size) => new DoubleSize(PixelToSC(size.W), PixelToSC(size.H));

        /// <summary>Pixels at 96 DPI, the SVG and CSS pixel, to SC.</summary>
        public static double PixelToDPI96SC(double pixel) => PixelToSC(pixel, 96);

        /// <summary>SC to pixels at the display DPI.</summary>
        public static double SCToPixel(this double sc) => SCToMM(sc) / MMPerInch * sPixelDpi;

        /// <summary>Millimetres to pixels at the display DPI.</summary>
        public static double MMToPixel(double mm) => SCToPixel(MMToSC(mm));

        /// <summary>Inches to pixels at the display DPI.</summary>
        public static double InchToPixel(double inch) => inch * sPixelDpi;

        /// <summary>
        /// A length in the given unit to SC.
        /// </summary>
        public static double ToSC(this double value, Unit unit) => value * SCPerUnit(unit);

        /// <summary>
        /// A length in SC to the given unit.
        /// </summary>
        public static double FromSC(double sc, Unit unit) => sc / SCPerUnit(unit);

        /// <summary>
        /// A length in the given unit to millimetres.
        /// </summary>
        public static double ToMM(double value, Unit unit) => SCToMM(ToSC(value, unit));

        /// <summary>
        /// The unit's number as the project file stores it.
        /// </summary>
        public static int ToInt(this Unit unit) => (int)unit;

        /// <summary>
        /// The unit stored in the project file under this number.
        /// </summary>
        public static Unit ToUnit(this int value) => (Unit)value;

        private static double SCPerUnit(Unit unit)
        {
            switch (unit)
            {
                case Unit.sc: return 1;
                case Unit.mm: return SCPerMM;
                case Unit.inch: return MMPerInch * SCPerMM;
                case Unit.Pixel: return PixelToSC(1);
                default: throw new ArgumentOutOfRangeException(nameof(unit));
            }
        }
    }
}
