/*
 * Reports the current macOS modifier key state and runs at most one modifier key monitor at a
 * time.
 */
using System;
using AppKit;
using ScanCanvas.InputDevices.Monitoring;

namespace ScanCanvas.InputDevices {
    public class KeyboardDevice : IKeyboardDevice {
        /// <summary>
        /// Each modifier property reads NSEvent.CurrentModifierFlags when it is called, so it
        /// reflects the keys held at the moment of the query rather than those of a stored event.
        /// </summary>
        public bool Shift {
            get {
                return (NSEvent.CurrentModifierFlags & NSEventModifierMask.ShiftKeyMask) != 0;
            }
        }
        public bool Control {
            get {
                // Control reports the Command key; the physical Control key is read through
                // RawControl.
                return Command;
            }
        }
        public bool RawControl {
            get {
                return (NSEvent.CurrentModifierFlags & NSEventModifierMask.ControlKeyMask) != 0;
            }
        }
        public bool Alt {
            get {
                return (NSEvent.CurrentModifierFlags & NSEventModifierMask.AlternateKeyMask) != 0;
            }
        }
        public bool Command {
            get {
                return (NSEvent.CurrentModifierFlags & NSEventModifierMask.CommandKeyMask) != 0;
            }
        }
        ModifierKeyMonitor modifierKeyMonitor;
        public void EndWatchModifierKeys() {
            if (modifierKeyMonitor != null) {
                modifierKeyMonitor.Stop();
                modifierKeyMonitor = null;
            }
        }
        /// <summary>
        /// If a monitor is already running, returns false, keeps it and does not register the new
        /// callback. EndWatchModifierKeys must be called before watching again.
        /// </summary>
        public bool StartWatchModifierKeys(Action callback) {
            if (modifierKeyMonitor != null) {
                return false;
            }
            modifierKeyMonitor = new ModifierKeyMonitor(callback);
            modifierKeyMonitor.Start();
            return true;
        }
    }
}
