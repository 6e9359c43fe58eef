/*
 * Cursor name constant; as a const, its value is copied into callers when they compile.
 */
namespace ScanCanvas.Selection
{
    public static class UISelectionCursorNames
    {
        public const string RotateCursor = "rotate_cursor";
    }
}
