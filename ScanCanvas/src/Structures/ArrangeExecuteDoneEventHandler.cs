/*
 * Handler that takes a sender and ArrangeExecuteDoneEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void ArrangeExecuteDoneEventHandler(object sender, ArrangeExecuteDoneEventArgs e);
}
