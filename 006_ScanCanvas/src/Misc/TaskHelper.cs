using System;
using System.Threading;
using System.Threading.Tasks;

namespace ScanCanvas.Misc
{
    /// <summary>
    /// Runs work later.
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        /// Runs the action after the delay, on the calling thread's synchronization context when it
        /// has one (the UI thread), otherwise on the thread pool.
        /// </summary>
        public static Task DelayExecute(int milliseconds, Action action)
        {
            var scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;
            return Task.Delay(milliseconds).ContinueWith(_ => action(), scheduler);
        }
    }
}
