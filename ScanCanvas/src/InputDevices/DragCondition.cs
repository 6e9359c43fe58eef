/*
 * Drag condition kinds with implicit values 0 to 6. Default is 3, so default(DragCondition) is
 * Straight, not Default.
 */
namespace ScanCanvas.InputDevices
{
    public enum DragCondition
    {
        Straight,

        Duplicate,

        GridSnap,

        Default,

        EditBarHand,

        Move,

        Resize
    }
}
