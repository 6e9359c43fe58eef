/*
 * Wraps a panel as the canvas grid that sits in the scroll view, keeping every PanelWrapper
 * behaviour and adding a cursor setter that hands the cursor assignment for the container to
 * DelayExecute with a value of 50 instead of applying it inline.
 */
using ScanCanvas;
using System.Windows.Controls;
using ScanCanvas.Canvas;
namespace ScanCanvas.Canvas
{
    /// <summary>
    /// スクロールビュー上に配置するキャンバスのwrapper
    /// </summary>
    public class GridPanel : PanelWrapper, IGridPanel
    {
        public GridPanel(Panel grid) : base(grid) { }
        public GridPanel() : base() { }

        /// <summary>
        /// カーソル設定
        /// </summary>
        public void SetCursor(InputDevices.CursorTypes cursorType)
        {
            Misc.TaskHelper.DelayExecute(50, () =>
            {
                Global.InputDevices.Mouse.UserCursor.Assign(cursorType, Container);
            });
        }
    }
}
