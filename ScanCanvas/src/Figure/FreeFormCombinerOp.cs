/*
 * The four combine operations, with implicit values 0 to 3 in declaration order.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormCombinerOp
    {
        Weld,

        Divide,

        RemoveOverlap,

        Subtract
    }
}
