/*
 * Handler that takes a sender and SCElementPointMouseEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void SCElementPointMouseEventHandler(object sender, SCElementPointMouseEventArgs e);
}
