/*
 * Corner styles for offsets, numbered explicitly: Round is 0 and Bevel is 1.
 */
namespace ScanCanvas.Figure
{
    public enum OffsetCornerType
    {
        Round = 0,

        Bevel = 1
    }
}
