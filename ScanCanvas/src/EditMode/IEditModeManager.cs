/*
 * Holds the current IEditMode and starts or ends group editing.
 */
namespace ScanCanvas.EditMode
{
    public interface IEditModeManager
    {
        IEditMode EditMode { get; set; }

        bool ProhibitEnd { get; set; }

        void StartGroupEditor(IScanCanvasObject obj, IGroup group);

        /// <summary>
        /// needClear defaults to true when callers omit it.
        /// </summary>
        void StartGroupEditor(IGroup group, bool needClear = true);

        void EndGroupEditor();
    }
}
