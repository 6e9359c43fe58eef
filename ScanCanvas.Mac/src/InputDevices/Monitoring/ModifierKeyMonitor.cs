/*
 * Calls an action whenever the modifier-key flags change in this application's events. Start
 * installs a local FlagsChanged monitor, removing any previous one first, so at most one is
 * active. Stop removes it, and the finalizer calls Stop as well.
 */
using System;
using AppKit;
using Foundation;

namespace ScanCanvas.InputDevices.Monitoring
{
    public class ModifierKeyMonitor
    {
        NSObject monitor;

        Action Callback { get; }

        public ModifierKeyMonitor(Action action)
        {
            Callback = action;
        }

        ~ModifierKeyMonitor()
        {
            Stop();  /// for safety
        }

        public void Start()
        {
            Stop();  /// restart event   
            monitor = NSEvent.AddLocalMonitorForEventsMatchingMask(NSEventMask.FlagsChanged, FlagsChanged);
        }

        public void Stop()
        {
            if (monitor != null)
            {
                NSEvent.RemoveMonitor(monitor);
                monitor = null;
            }
        }

        NSEvent FlagsChanged(NSEvent theEvent)
        {
            Callback.Invoke();
            // The event is returned unchanged, so normal dispatch of the key change still happens
            // after the callback.
            return theEvent;
        }
    }
}
