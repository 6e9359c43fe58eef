/*
 * Length unit kinds with explicit values from 0 to 9. None is 0, so a default-initialized field
 * reads as None.
 */
namespace ScanCanvas.Figure.Svg.DataTypes
{
    public enum SvgUnitType
    {
        None = 0,

        Pixel = 1,

        Em = 2,

        Percentage = 3,

        User = 4,

        Inch = 5,

        Centimeter = 6,

        Millimeter = 7,

        Pica = 8,

        Point = 9,
    }
}
