/*
 * Handler that takes a sender and SCElementLineMouseEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void SCElementLineMouseEventHandler(object sender, SCElementLineMouseEventArgs e);
}
