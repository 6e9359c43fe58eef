/*
 * Provides IEvents for macOS with a DoEvents that does nothing.
 */
namespace ScanCanvas.Messages {
    public class Events : IEvents {
        public void DoEvents() {
        }
    }
}
