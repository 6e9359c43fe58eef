/*
 * Path data node; RemoveBlank and Ungroup both return arrays of ISvgPathData.
 */
namespace ScanCanvas.Figure.Svg.PathData
{
    public interface ISvgPathData
    {
        ISvgPathData[] RemoveBlank();

        ISvgPathData[] Ungroup();
    }
}
