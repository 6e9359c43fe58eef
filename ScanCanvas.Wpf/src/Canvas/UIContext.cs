using System;
using System.Windows;
using System.Windows.Threading;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Runs actions on the WPF UI thread through the application's dispatcher. Without an
    /// application (a converter built outside the program) the creating thread's dispatcher is used.
    /// </summary>
    public class UIContext : IUIContext
    {
        Dispatcher mDispatcher;

        public UIContext()
        {
            mDispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// 非同期にUIスレッドで実行します。
        /// </summary>
        public void BeginInvoke(Action action)
        {
            mDispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// UIスレッドで実行し、終わるまで待ちます。On the UI thread itself the action runs at once.
        /// </summary>
        public void Invoke(Action action)
        {
            if (mDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                mDispatcher.Invoke(action);
            }
        }
    }
}
