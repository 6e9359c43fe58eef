/*
 * Alignment along one axis: Min is 0, Mid is 1 and Max is 2, with None set to -1.
 */
namespace ScanCanvas.Figure.Svg.DataTypes
{
    public enum SvgAspectRatioAlignType
    {
        Min,

        Mid,

        Max,

        None = -1
    }
}
