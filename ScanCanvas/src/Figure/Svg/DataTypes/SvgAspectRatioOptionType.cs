/*
 * Meet or slice choice, with implicit values 0 and 1.
 */
namespace ScanCanvas.Figure.Svg.DataTypes
{
    public enum SvgAspectRatioOptionType
    {
        Meet,

        Slice
    }
}
