/*
 * Handler that takes a sender and HistoryChangedEventArgs.
 */
namespace ScanCanvas.Structures
{
    public delegate void HistoryChangedEventHandler(object sender, HistoryChangedEventArgs e);
}
