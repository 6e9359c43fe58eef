/*
 * Wraps the NSClipView that shows the canvas as a transparent paper-layer panel, reading its size
 * from the clip view's document rectangle instead of storing it. Each mouse handler first checks
 * Handled and leaves the event alone once an earlier handler has consumed it; otherwise the event
 * goes on to the PanelWrapper base. Drags are treated as moves and followed by a cursor-rect
 * reset. A consumed mouse-up becomes a CanvasMessage_MouseUp sent through the owner's message
 * center.
 */
using AppKit;
using ScanCanvas;
using ScanCanvas.InputDevices;
using ScanCanvas.Messages;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 透明なペーパーレイヤー用Panel
    /// </summary>
    public class GridPanel : PanelWrapper, IGridPanel
    {
        /// <summary>
        /// 横方向のサイズ（TPU単位）
        /// </summary>
        public override double Width
        {
            get
            {
                // Container must be an NSClipView; with any other container the cast yields null
                // and this read throws.
                return (double)(Container as NSClipView).DocumentRect.Width;
            }
        }

        /// <summary>
        /// 縦方向のサイズ（TPU単位）
        /// </summary>
        public override double Height
        {
            get
            {
                return (double)(Container as NSClipView).DocumentRect.Height;
            }
        }

        /// <summary>
        /// IGridPanelの実装
        /// カーソルはユーザー設定またはNSCursorのデフォルトカーソルを使用する
        /// </summary>
        /// <param name="cursorType"></param>
        public void SetCursor(CursorTypes cursorType)
        {
        }

        /// <summary>
        /// コンストラクター
        /// 
        /// ・フォーカス制御の対象となるView
        /// ・Canvasが表示している範囲
        /// </summary>
        /// <param name="grid"></param>
        public GridPanel(NSClipView grid) : base(grid)
        {
        }

        public override void OnMouseDown(object sender, ScanCanvas.Structures.SCMouseEventArgs args)
        {
            // Events already marked handled are not passed to the base handler.
            if (args.Handled)
                return;

            base.OnMouseDown(sender, args);
        }
        public override void OnMouseUp(object sender, ScanCanvas.Structures.SCMouseEventArgs args)
        {
            if (args.Handled)
            {
                // インク描画時にコントロールが描いた線を削除してもらう為、メッセージを送る
                ((IManagerBase)Owner).Owner.MessageCenter.Send(new CanvasMessage_MouseUp());
                // Returns after sending, so the base handler never sees a consumed mouse-up.
                return;
            }

            base.OnMouseUp(sender, args);
        }

        public override void OnMouseDragged(object sender, ScanCanvas.Structures.SCMouseEventArgs args)
        {
            if (args.Handled)
                return;

            // Goes through the virtual OnMouseMove, so a subclass override also runs for drags and
            // the Handled check is repeated there.
            OnMouseMove(sender, args);

            // カーソルを再描画するためにResetCursorRectsを呼び出す必要がある
            Container.ResetCursorRects();
        }


        public override void OnMouseMove(object sender, ScanCanvas.Structures.SCMouseEventArgs args)
        {
            if (args.Handled)
                return;

            base.OnMouseMove(sender, args);
        }
    }
}
