using ScanCanvas.Structures;

namespace ScanCanvas
{
    /// <summary>
    /// Undo and redo of the canvas by snapshots.
    /// </summary>
    public interface IHistoryManager : IManagerBase
    {
        event HistoryChangedEventHandler Changed;

        int MaxCount { get; }

        bool CanUndo { get; }

        bool CanRedo { get; }

        bool NeedSelection { get; }

        bool IsEmpty { get; }

        /// <summary>
        /// Records the canvas as it is now.
        /// </summary>
        void PushDo();

        void Redo();

        void Undo();

        /// <summary>
        /// Stops recording until <see cref="Unprohibit"/>.
        /// </summary>
        void Prohibit(bool saveContext = true);

        void Unprohibit(bool needPush = true);

        void Clear();

        void Cancel();
    }
}
