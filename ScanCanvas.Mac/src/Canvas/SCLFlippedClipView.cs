/*
 * Clip view that hands cursor setting, resetting and temporary changes to a CursorView helper. Its
 * ResetCursorRects override keeps the current cursor when the Select tool is idle, no element is
 * active and the pointer is over a free-form figure; in every other case the helper rebuilds the
 * cursor rectangles.
 */
using System;
using AppKit;

namespace ScanCanvas.Canvas
{
    public class SCLFlippedClipView : NSClipView, ScanCanvas.Canvas.ICursorView
    {
        private CursorView cursorView;
        public SCLFlippedClipView()
        {
            Initialize();
        }

        private void Initialize()
        {
            cursorView = new CursorView(this);
        }

        public void SetCursor(AppKit.NSCursor cursor, ScanCanvas.Structures.Rect rect = null)
        {
            cursorView.SetCursor(cursor, rect);
        }

        public void ResetCursor()
        {
            cursorView.ResetCursor();
        }

        public override void ResetCursorRects()
        {
            // Expects the first subview to be the canvas document view whose manager implements
            // IManagerBase; its Owner supplies the tool, element and hit-test state.
            var manager = ((this.Subviews[0] as SCLCanvasGroupDocumentView).CanvasManager as ScanCanvas.IManagerBase).Owner;

            // ツールがSelectの場合、ドラッグ中でない場合
            if (manager.ToolManager.Current is ScanCanvas.Tool.ToolSelect &&
                !(manager.ToolManager.Current as ScanCanvas.Tool.ToolBase).Dragging &&
                manager.ElementManager.IsActive() == false)
            {
                // マウスポイント位置にアイテムが有る
                var item = CanvasContainer.FindFreeFormContainingPoint(manager, ScanCanvas.InputDevices.InputDevices.CreateMouseEventArgs(manager).CanvasPosition);
                if (item != null)
                {
                    // 何もせず戻る
                    // アイテム上から外れた時に強制的に戻すのは、MouseLeaveが呼ばれていると思われます
                    return ;
                }
            }

            cursorView.ResetCursorRects();
        }

        /// <summary>
        /// The helper returns an IDisposable for a temporary cursor change.
        /// </summary>
        public IDisposable ChangeCursorTemporary()
        {
            return cursorView.ChangeCursorTemporary();
        }
    }
}
