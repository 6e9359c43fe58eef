/*
 * Runs actions on a UI context through Invoke or BeginInvoke.
 */
namespace ScanCanvas
{
    using System;

    public interface IUIContext
    {
        void Invoke(Action action);

        void BeginInvoke(Action action);
    }
}
