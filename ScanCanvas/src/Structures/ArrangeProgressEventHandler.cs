/*
 * Handler that takes a sender and ArrangeProgressEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void ArrangeProgressEventHandler(object sender, ArrangeProgressEventArgs e);
}
