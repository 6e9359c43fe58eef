/*
 * Scopes a history prohibition. Construction raises ProhibitionStarted and prohibits the history
 * manager. Dispose unprohibits it, passing false only if Cancel was called, then raises
 * ProhibitionEnded.
 */
using ScanCanvas;
using ScanCanvas.History;
using System;

namespace RenveLor.Core.Models
{
    public class HistoryProhibitManager : IDisposable
    {
        public static event Action ProhibitionStarted;
        public static event Action ProhibitionEnded;
        private bool shouldCancel = false;
        private IHistoryManager historyManager;

        public HistoryProhibitManager(IHistoryManager historyManager)
        {
            ProhibitionStarted?.Invoke();
            shouldCancel = false;
            this.historyManager = historyManager;
            this.historyManager.Prohibit(true);
        }

        public void Dispose()
        {
            historyManager.Unprohibit(!shouldCancel);
            ProhibitionEnded?.Invoke();
        }

        /// <summary>
        /// Only sets the flag; it takes effect when Dispose runs.
        /// </summary>
        public void Cancel()
        {
            shouldCancel = true;
        }
    }
}
