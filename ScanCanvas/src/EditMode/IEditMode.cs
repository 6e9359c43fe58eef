/*
 * Edit mode contract tied to an IGroup; it resolves which object to select and selects everything
 * through an IManager.
 */
namespace ScanCanvas.EditMode
{
    public interface IEditMode
    {
        IGroup Group { get; }

        IScanCanvasObject GetSelectionObject(IManager manager, IScanCanvasObject obj);

        void SelectAll(IManager manager);
    }
}
