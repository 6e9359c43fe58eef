/*
 * Combined alignment numbered as x + 3 × y, with Min 0, Mid 1 and Max 2. For example, XMaxYMid is
 * 2 + 3 × 1 = 5. None is -1.
 */
namespace ScanCanvas.Figure.Svg.DataTypes
{
    public enum SvgAspectRatioType
    {
        XMinYMin = 0,

        XMidYMin,

        XMaxYMin,

        XMinYMid,

        XMidYMid,

        XMaxYMid,

        XMinYMax,

        XMidYMax,

        XMaxYMax,

        None = -1
    }
}
