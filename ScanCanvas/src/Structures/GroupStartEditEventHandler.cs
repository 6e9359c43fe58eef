/*
 * Handler that takes a sender and GroupStartEditEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void GroupStartEditEventHandler(object sender, GroupStartEditEventArgs e);
}
