/*
 * Rhinestone kinds: ReadyMade is 0 and OrderMade is 1, by order.
 */
namespace ScanCanvas.Rhinestone
{
    public enum RhinestoneType
    {
        ReadyMade,

        OrderMade
    }
}
