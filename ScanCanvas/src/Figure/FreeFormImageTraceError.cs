/*
 * Image trace result codes; None, with value 0, is the only member.
 */
namespace ScanCanvas.Figure
{
    public enum FreeFormImageTraceError
    {
        None = 0,
    }
}
