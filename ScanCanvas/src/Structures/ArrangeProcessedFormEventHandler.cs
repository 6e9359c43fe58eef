/*
 * Handler that takes a sender and ArrangeProcessedFormEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void ArrangeProcessedFormEventHandler(object sender, ArrangeProcessedFormEventArgs e);
}
