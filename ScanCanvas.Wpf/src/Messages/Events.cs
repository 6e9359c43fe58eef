using System.Windows.Threading;

namespace ScanCanvas.Messages
{
    /// <summary>
    /// Processes the WPF messages queued on the current thread.
    /// </summary>
    public class Events : IEvents
    {
        /// <summary>
        /// Runs a nested frame until everything queued at background priority or above has run, so
        /// pending layout and rendering happen before the caller continues.
        /// </summary>
        public void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
