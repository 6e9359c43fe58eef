/*
 * Handler that takes a sender and SCMouseWheelEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void MouseWheelEventHandler(object sender, SCMouseWheelEventArgs e);
}
