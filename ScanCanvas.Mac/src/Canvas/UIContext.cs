/*
 * Runs actions on the main thread through a private NSObject, either queued without waiting or
 * blocking until done; the finalizer disposes that object.
 */
using System;
using Foundation;

namespace ScanCanvas.Canvas
{
    public class UIContext : IUIContext
    {
        NSObject obj;

        public UIContext()
        {
            obj = new NSObject();
        }

        ~UIContext() {
            obj.Dispose();
            obj = null;
        }

        public void BeginInvoke(Action action)
        {
            obj.BeginInvokeOnMainThread(action);
        }

        public void Invoke(Action action)
        {
            obj.InvokeOnMainThread(action);
        }
    }
}
