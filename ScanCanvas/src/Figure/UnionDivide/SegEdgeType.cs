/*
 * Edge kinds with explicit values: CROSSING is 0, TOUCHING is 1 and INESSENTIAL is 2.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    public enum SegEdgeType
    {
        CROSSING = 0,

        TOUCHING = 1,

        INESSENTIAL = 2
    }
}
