/*
 * Weed box modes with explicit values 0 to 2.
 */
namespace ScanCanvas.Figure
{
    public enum WeedBoxType
    {
        EXTERNAL_OFFSET = 0,

        FIXED_SIZE = 1,

        RECURSIVE = 2
    }
}
