/*
 * Runs the top canvas layer that carries out drags. BeginDrag stores a start point and an
 * IDragDropAction, starts the action and marks the layer as dragging, and each drag event then
 * passes the action the new canvas position plus the step since the previous event. A mouse-up
 * ends the drag, while a right or other button pressed mid-drag cancels it and clears the
 * selection. Ending calls OnDragEnd on any current action, drops it and marks the selection canvas
 * for redisplay. Free-form drags switch an SCLFlippedView container to a custom cursor, which
 * EndDrag resets.
 */
using ScanCanvas.Collections;
using ScanCanvas.DragDrop;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// SCLTopCanvas (背面) 用のコンテナクラスのインスタンス
    /// </summary>
    public class TopCanvasContainer : CanvasContainer, ITopCanvasContainer
    {
        /// <summary>
        /// ドラッグ中に変化
        /// </summary>
        public bool Dragging { get; private set; }      // ドラッグ中に変化
        /// <summary>
        /// ドラッグの種類
        /// </summary>
        public TopCanvasDragType DragType { get; private set; }

        /// <summary>
        /// マウスダウン時のコントロールキーの状態
        /// </summary>
        public bool ControlKeyWhenMouseDown { get; private set; }

        /// <summary>
        /// Despite the name this is the last seen canvas position, not the drag start:
        /// OnMouseDragged overwrites it on each step, so diffs are per event.
        /// </summary>
        double dragX;                                   // ドラッグの開始Ｘ座標
        double dragY;                                   // ドラッグの開始Ｙ座標
        DragDrop.IDragDropAction dragDropAction = null;

        /// <summary>
        /// Set only when BeginDrag changed the cursor, so EndDrag resets only a cursor it set.
        /// </summary>
        bool cursorChanged = default;

        /// <summary>
        /// Set by SetCanvasTopEnabled and checked by the mouse handlers; it turns on and off
        /// together with Dragging.
        /// </summary>
        internal bool IsDragging { get; private set; } = false;

        public TopCanvasContainer(AppKit.NSView canvas)
            : base(canvas)
        {
        }

        /// <summary>
        /// ScanCanvas.Mac.dllでNew出来るようにするためのコンストラクタ
        /// </summary>
        public TopCanvasContainer()
        {
        }

        /// <summary>
        /// ドラッグ開始位置
        /// ドラッグはキャンバスの原点を０として判断するため、SCRect.Pos は使用しない
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        /// <param name="action">ドラッグ方法</param>
        /// <param name="type">ドラッグ種類</param>
        public void BeginDrag(double x, double y, IDragDropAction action, TopCanvasDragType type)
        {
            this.Dragging = true;
            this.DragType = type;
            this.dragDropAction = action;
            this.dragX = x;
            this.dragY = y;

            this.dragDropAction.OnDragBegin(this.dragX, this.dragY);
            this.SetCanvasTopEnabled(true);

            cursorChanged = false;
            if (action is FreeFormDragDropAction)
            {
                if (this.Container is SCLFlippedView view)
                {
                    var cursor = MouseCursorUtils.CursorTypeToCursor(
                        InputDevices.CursorTypes.CustomCursor);
                    view.SetCursor(cursor, null);
                    cursorChanged = true;
                }
            }
        }

        /// <summary>
        /// ドラッグ終了
        /// </summary>
        public void EndDrag()
        {
            this.SetCursor(false);
            // Disabling the layer ends and drops the action and requests redisplay before Dragging
            // and DragType are cleared.
            this.SetCanvasTopEnabled(false);
            this.Dragging = false;
            this.DragType = TopCanvasDragType.NoDrag;

            if(cursorChanged)
            {
                if (this.Container is SCLFlippedView view)
                {
                    // The cursor is reset by passing null, and the flag is then cleared so a
                    // second EndDrag leaves the cursor alone.
                    view.SetCursor(null, null);
                }
                cursorChanged = false;
            }
        }

        /// <summary>
        /// ドラッグ開始時、及び、ドラッグ終了時にマウスアイコンを変更する
        /// </summary>
        /// <param name="isBegin">trueならドラッグ開始時、falseならドラッグ終了時</param>
        private void SetCursor(bool isBegin)
        {
            if (DragType != TopCanvasDragType.MoveXY && DragType != TopCanvasDragType.MoveObject)
            {
                return;
            }
        }

        public override void OnMouseDown(object sender, SCMouseEventArgs args)
        {
            // マウスダウン時のコントロールキーの状態を記録する
            ControlKeyWhenMouseDown = Global.InputDevices.Keyboard.RawControl;

            // Only a right or other button cancels; a left press during a drag is ignored here and
            // not marked handled.
            if (IsDragging)
            {
                if (args.Button == MouseButton.Right ||
                    args.Button == MouseButton.Other)
                {
                    // ドラッグ中の右クリック又はOther(上のバックボタンなどのクリック)を押した場合はキャンセル
                    this.EndDrag();

                    // 選択状態を全クリア
                    Owner.Owner.SelectionManager.Clear();
                }
            }
        }

        public override void OnMouseUp(object sender, SCMouseEventArgs args)
        {
            // Any button release ends an active drag and consumes the event.
            if (IsDragging)
            {
                EndDrag();
                args.Handled = true;
            }
        }

        public override void OnMouseMove(object sender, SCMouseEventArgs args)
        {
        }

        public override void OnMouseEnter(object sender, SCMouseEventArgs args)
        {
        }

        public override void OnMouseLeave(object sender, SCMouseEventArgs args)
        {
        }

        /// <summary>
        /// ドラッグ中のマウスの更新処理
        /// </summary>
        /// <param name="sender">呼び出しもと</param>
        /// <param name="args">マウスイベント引数</param>
        public override void OnMouseDragged(object sender, SCMouseEventArgs args)
        {
            // Example: starting at (10,20), events at (15,22) then (18,30) pass steps (5,2) then
            // (3,8), because the stored point moves to each new position.
            if (!this.IsDragging)
            {
                return;
            }

            double x = args.CanvasPosition.X;
            double y = args.CanvasPosition.Y;

            double diffX = x - this.dragX;
            double diffY = y - this.dragY;

            this.dragDropAction.OnMouseMove(x, y, diffX, diffY);

            // 変化を記録しておく
            this.dragX = x;
            this.dragY = y;

            args.Handled = true;
        }

        /// <summary>
        /// キャンバス(背面)の処理を有効/無効にする
        /// </summary>
        /// <param name="enable">有効/無効</param>
        private void SetCanvasTopEnabled(bool enable)
        {
            this.IsDragging = enable;
            if (!enable)
            {
                this.dragDropAction?.OnDragEnd();
                this.dragDropAction = null;

                // The selection canvas's NSView is marked for redisplay once the drag has ended.
                Owner.CanvasSelect.GetContainer<AppKit.NSView>().NeedsDisplay = true;
            }
        }

        internal override void OnToolModeChanged(SCMouseEventArgs e)
        {
        }
    }
}
