/*
 * Handler that takes a sender and SCCanvasEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void SCCanvasEventHandler(object sender, SCCanvasEventArgs e);
}
