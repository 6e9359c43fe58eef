/*
 * Seven segment relation kinds with explicit values, from LSEG_LEFT at 0 through LSEG_DESTINATION
 * at 6.
 */
namespace ScanCanvas.Figure.UnionDivide
{
    public enum geoLSegType
    {
        LSEG_LEFT = 0,

        LSEG_RIGHT = 1,

        LSEG_BEYOND = 2,

        LSEG_BEHIND = 3,

        LSEG_BETWEEN = 4,

        LSEG_ORIGIN = 5,

        LSEG_DESTINATION = 6
    }
}
