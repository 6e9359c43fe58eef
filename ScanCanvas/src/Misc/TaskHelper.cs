using System;
using System.Threading;
using System.Threading.Tasks;

namespace ScanCanvas.Misc
{
    /// <summary>
    /// Runs work on a worker thread and hands results back to the thread that created the helper
    /// (the UI thread when it has a synchronization context).
    /// </summary>
    public class TaskHelper
    {
        private readonly SynchronizationContext mContext = SynchronizationContext.Current;

        /// <summary>
        /// Runs the action on the creating thread's context, or at once when there is none.
        /// </summary>
        public void CallInUIThread(Action action)
        {
            if (mContext == null)
            {
                action();
            }
            else
            {
                mContext.Post(_ => action(), null);
            }
        }

        /// <summary>
        /// Runs the work on a worker thread, again every interval milliseconds for as long as it
        /// returns true.
        /// </summary>
        public Task Execute(Func<bool> work, int interval)
        {
            return Task.Run(async () =>
            {
                while (work())
                {
                    await Task.Delay(interval);
                }
            });
        }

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
