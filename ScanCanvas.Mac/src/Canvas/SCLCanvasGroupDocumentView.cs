/*
 * Receives AppKit mouse events for the canvas and passes each one, in a fixed order, to the ink
 * canvas and to the text, top, selection, main and root-grid containers of the assigned
 * CanvasManager. Setting CanvasManager caches typed references to those containers; the handlers
 * use them without null checks, so a manager has to be set before events arrive.
 * MouseLeftButtonPressed is set on a left press and cleared on a left release, and while it is
 * set, enter, leave and move are not forwarded. MenuDelegate reports when a context menu opens and
 * closes, so Control-clicks are ignored while it is up and the cursor is restored after it closes.
 * Resizing, background fill, pinch zoom and scroll positioning are handled here too.
 */
using System;
using System.ComponentModel;
using AppKit;
using CoreGraphics;
using Foundation;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// Passes the context menu's open and close notifications on to the document view.
    /// </summary>
    public class MenuDelegate : NSMenuDelegate
    {
        SCLCanvasGroupDocumentView View { get; set; }
        public MenuDelegate(SCLCanvasGroupDocumentView view)
        {
            View = view;
        }

        public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        /// <summary>
        /// The Export attributes bind these overrides to the Objective-C delegate selectors, which
        /// is how AppKit finds and calls them.
        /// </summary>
        [Export("menuWillOpen:")]
        public override void MenuWillOpen(NSMenu menu)
        {
            View.MenuWillOpen();
        }

        [Export("menuDidClose:")]
        public override void MenuDidClose(NSMenu menu)
        {
            View.MemuDidClose();
        }
    }

    public class SCLCanvasGroupDocumentView : SCLTrackingView
    {
        /// <summary>
        /// Null whenever the assigned manager is not a concrete CanvasManager.
        /// </summary>
        CanvasManager canvasManager;
        TextObjectCanvasContainer textObjectCanvasContainer;
        TopCanvasContainer topCanvasContainer;
        SelectionCanvasContainer selectionCanvasContainer;
        CanvasContainer mainContainer;
        CanvasBack canvasBack;
        GridPanel rootGrid;

        /// <summary>
        /// Fetched from CanvasBack on the first visible mouse press and set back to null by
        /// CloseInkCanvas, so the next press fetches it again.
        /// </summary>
        InkCanvas inkCanvas;

        // マウスの左ボタンが押されているか
        bool MouseLeftButtonPressed = false;

        /// <summary>
        /// Declared with new, so it hides the base member of the same name.
        /// </summary>
        public new ScanCanvas.ICanvasManager CanvasManager
        {
            get { return canvasManager; }
            set
            {
                SetCanvasManager(value);
            }
        }

        private bool IsShowingContextMenu { get; set; }

        public MenuDelegate MenuDelegate { get; private set; }

        /// <summary>
        /// If the cast fails the method returns early, and the container fields keep whatever
        /// values they held before.
        /// </summary>
        private void SetCanvasManager(ScanCanvas.ICanvasManager manager)
        {
            canvasManager = manager as CanvasManager;
            if (canvasManager == null)
            {
                return;
            }

            textObjectCanvasContainer = canvasManager.CanvasText as TextObjectCanvasContainer;
            topCanvasContainer = canvasManager.CanvasTop as TopCanvasContainer;
            selectionCanvasContainer = canvasManager.CanvasSelect as SelectionCanvasContainer;
            mainContainer = canvasManager.CanvasView as CanvasContainer;
            canvasBack = canvasManager.CanvasBack as CanvasBack;
            rootGrid = canvasManager.CanvasRoot as GridPanel;
        }

        /// <summary>
        /// The arrow cursor put on a hovered selection frame or figure just before a context menu
        /// opens.
        /// </summary>
        AppKit.NSCursor SystemCursor { get; } = AppKit.NSCursor.ArrowCursor;
        #region コンストラクタ

        public SCLCanvasGroupDocumentView(IntPtr handle)
            : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SCLCanvasGroupDocumentView(Foundation.NSCoder coder)
            : base(coder)
        {
            Initialize();
        }

        [Export("init")]
        public SCLCanvasGroupDocumentView()
        {
            Initialize();
        }

        /// <summary>
        /// Every constructor calls this, so the event wiring and the menu delegate exist however
        /// the view is created.
        /// </summary>
        void Initialize()
        {
            OnMouseEnter += MouseEnter;
            OnMouseLeave += MouseLeave;
            OnMouseMove += MouseMove;
            OnMouseDown += MouseDown;
            OnMouseUp += MouseUp;
            OnMouseDragged += MouseDragged;
            OnRightMouseDown += RightMouseDown;
            OnRightMouseUp += RightMouseUp;
            OnRightMouseDragged += RightMouseDragged;

            MenuDelegate = new MenuDelegate(this);
        }

        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return base.AcceptsFirstMouse(theEvent);
        }
        #endregion

        /// <summary>
        /// After forwarding the enter, a move is sent at once so the containers refresh their hover
        /// state without waiting for the pointer to move.
        /// </summary>
        private void MouseEnter(object sender, MouseEventArgs args)
        {
            if (MouseLeftButtonPressed)
            {
                return;
            }
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            textObjectCanvasContainer.OnMouseEnter(sender, e);
            topCanvasContainer.OnMouseEnter(sender, e);
            selectionCanvasContainer.OnMouseEnter(sender, e);
            mainContainer.OnMouseEnter(sender, e);
            rootGrid.OnMouseEnter(sender, e);
            //  MouseLeftButtonPressedの時は、インクを描いている可能性が高い。
            //  こちらでresetCursorRectsを呼んでしまうと、インク側のresetCursorRectsが呼ばれないので、
            //  カーソルのリセットができなくなる。
            inkCanvas?.ResetCursorRects();
            MouseMove(sender, args);
        }

        public void MouseLeave(object sender, MouseEventArgs args)
        {
            if(MouseLeftButtonPressed)
            {
                return;
            }
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            textObjectCanvasContainer.OnMouseLeave(sender, e);
            topCanvasContainer.OnMouseLeave(sender, e);
            selectionCanvasContainer.OnMouseLeave(sender, e);
            mainContainer.OnMouseLeave(sender, e);
            rootGrid.OnMouseLeave(sender, e);
        }

        /// <summary>
        /// Events outside the visible rectangle are dropped before they are converted.
        /// </summary>
        public void MouseMove(object sender, MouseEventArgs args)
        {
            if (!IsVisibleRect(args.Event))
            {
                return;
            }
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            MouseMove(sender, e);
        }

        /// <summary>
        /// Forwarding order is text, top, selection, main, then root grid; the AppKit-event
        /// overload and the synthesized moves both end here.
        /// </summary>
        internal void MouseMove(object sender, ScanCanvas.Structures.SCMouseEventArgs e)
        {
            if (MouseLeftButtonPressed)
            {
                return;
            }
            textObjectCanvasContainer.OnMouseMove(sender, e);
            topCanvasContainer.OnMouseMove(sender, e);
            selectionCanvasContainer.OnMouseMove(sender, e);
            mainContainer.OnMouseMove(sender, e);
            rootGrid.OnMouseMove(sender, e);
        }

        /// <summary>
        /// The event arguments are built from the current mouse position, because a tool change
        /// comes with no mouse event.
        /// </summary>
        internal void ToolModeChanged()
        {
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseEventArgs(canvasManager.Owner);
            textObjectCanvasContainer.OnToolModeChanged(e);
            topCanvasContainer.OnToolModeChanged(e);
            selectionCanvasContainer.OnToolModeChanged(e);
            mainContainer.OnToolModeChanged(e);
            rootGrid.OnToolModeChanged(e);
        }

        /// <summary>
        /// The Control state is passed on because a Control-click opens the context menu on macOS.
        /// </summary>
        void MouseDown(object sender, MouseEventArgs args)
        {
            if (!IsVisibleRect(args.Event))
            {
                return;
            }
            // CanvasBackのInkCanvasを取り出しておく
            if (inkCanvas == null)
            {
                inkCanvas = (this.CanvasManager?.CanvasBack as CanvasBack)?.InkCanvas;
            }
            var e  = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            var controlKey = (args.Event.ModifierFlags & NSEventModifierMask.ControlKeyMask) != 0;
            MouseDown(sender, e, controlKey);
        }

        /// <summary>
        /// The ink canvas gets the press before any container.
        /// </summary>
        internal void MouseDown(object sender, ScanCanvas.Structures.SCMouseEventArgs e, bool controlKey = false)
        {
            // コンテキストメニュー表示中は左クリックは無視する
            if (IsShowingContextMenu && controlKey)
            {
                return;
            }
            // 描いているオブジェクトがインクだった場合インクを描く
            inkCanvas?.MouseDown(e);
            textObjectCanvasContainer.OnMouseDown(sender, e);
            topCanvasContainer.OnMouseDown(sender, e);
            selectionCanvasContainer.OnMouseDown(sender, e);

            // TransformMarkをイメージトレースマネージャで操作できるようにする。
            // TransformMarkはTopCanvasContainerに実装されているが、
            // このメソッドの内部では選択図形のTransformが設定されていない場合は
            // 操作が無効になるようになっている。
            // さらに、TransformMarkの操作を有効にしているのは、
            // SelectionCanvasContainerという実装になっている為、
            // SelectionCanvasContainer.IsVisibleがfalseだと、TransformMarkが
            // 機能しない。
            // SelectionCanvasContainerが非表示の場合でも、TransformMarkを有効にする
            // 必要があるため、条件に関わらず一度OnMouseDowに渡すようにした。
            if (!((canvasManager?.Owner is ImageTraceManager)
                  && selectionCanvasContainer?.IsVisible == false)) {
                mainContainer.OnMouseDown(sender, e);
            }

            rootGrid.OnMouseDown(sender, e);
            // The OR keeps the flag set when a non-left button is pressed during a left drag.
            MouseLeftButtonPressed |= e.Button == ScanCanvas.InputDevices.MouseButton.Left;
        }

        /// <summary>
        /// A left release with no recorded left press is dropped, for example when the press fell
        /// outside the visible rectangle. The move sent after the release gets through because the
        /// internal MouseUp has already cleared the flag.
        /// </summary>
        public void MouseUp(object sender, MouseEventArgs args)
        {
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            if (e.Button == ScanCanvas.InputDevices.MouseButton.Left && !MouseLeftButtonPressed)
            {
                return;
            }
            MouseUp(sender, e);
            MouseMove(sender, args);
        }

        internal void MouseUp(object sender, ScanCanvas.Structures.SCMouseEventArgs e)
        {
            // Only a left release clears the flag.
            MouseLeftButtonPressed &= e.Button != ScanCanvas.InputDevices.MouseButton.Left;

            inkCanvas?.MouseUp(e);
            textObjectCanvasContainer.OnMouseUp(sender, e);
            topCanvasContainer.OnMouseUp(sender, e);
            selectionCanvasContainer.OnMouseUp(sender, e);
            // Under ImageTraceManager, when selection is hidden, the main container gets no up,
            // as MouseDown skips it; the top container ends a drag it got the down for.
            if (!((canvasManager?.Owner is ImageTraceManager)
                  && selectionCanvasContainer?.IsVisible == false)) {
                mainContainer.OnMouseUp(sender, e);
            }
            rootGrid.OnMouseUp(sender, e);
        }

        /// <summary>
        /// A right press goes through the left-press path. If the top container was already
        /// dragging before the press, the selection is cleared and the selection cursor reset.
        /// </summary>
        private void RightMouseDown(object sender, MouseEventArgs args)
        {
            if (!IsVisibleRect(args.Event))
            {
                return;
            }
            var dragging = topCanvasContainer.IsDragging;
            MouseDown(sender, args);
            if(dragging)
            {
                canvasManager.Owner.SelectionManager.Clear();
                selectionCanvasContainer.ResetCursor();
            }
        }
        
        /// <summary>
        /// Only the root grid gets right releases, and MouseLeftButtonPressed is left as it is.
        /// </summary>
        private void RightMouseUp(object sender , MouseEventArgs args)
        {
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            rootGrid.OnMouseUp(sender, e);
        }

        void MouseDragged(object sender, MouseEventArgs args)
        {
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseArgs(canvasManager.Owner, args);
            MouseDragged(sender, e);
        }

        /// <summary>
        /// Drags go only to the ink canvas, the top container and the root grid, and the top
        /// container is skipped in the same image-trace case in which presses skip the main
        /// container.
        /// </summary>
        internal void MouseDragged(object sender, ScanCanvas.Structures.SCMouseEventArgs e)
        {
            inkCanvas?.MouseDragged(e);
            if (!((canvasManager?.Owner is ImageTraceManager)
                  && selectionCanvasContainer?.IsVisible == false)) {
                topCanvasContainer.OnMouseDragged(sender, e);
            }
            rootGrid.OnMouseDragged(sender, e);
        }

        void RightMouseDragged(object sender, MouseEventArgs args)
        {
        }

        /// <summary>
        /// Zero pressed buttons means no button is held; the move is then synthesized at the
        /// current position so hover state matches the scrolled content.
        /// </summary>
        internal void ScrollChanged(ScanCanvas.Structures.ScrollChangedEventArgs e)
        {
            // キーが押されていない時のみ、マウスイベントを送出する
            // CloseInkCanvasによってCurrentPressedMouseButtonsが0になるところで呼ばれることを想定しています。
            if (NSEvent.CurrentPressedMouseButtons == 0)
            {
                var moveEvent = ScanCanvas.InputDevices.InputDevices.CreateMouseEventArgs(CanvasManager.Owner);
                if (moveEvent != null)
                {
                    MouseMove(this, moveEvent);
                }
            }
        }

        #region resize
        /// <summary>
        /// After the base resize, the main view's ViewSize recomputes its figure for the new frame.
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);

            if (canvasManager != null)
            {
                canvasManager.CanvasView.GetContainer<SCLMainView>().ViewSize.UpdateFigure();
            }
        }

        /// <summary>
        /// Only the dirty part is filled, with the manager's back colour; nothing is drawn before a
        /// manager is set.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            if (canvasManager == null) return;

            Util.ToNSColor(canvasManager.BackColor).SetFill();
            NSGraphics.RectFill(dirtyRect);
        }

        /// <summary>
        /// The gesture location is converted from window coordinates to the main container's
        /// coordinates. The scale and scroll change only when the zoom action reports that the
        /// scale changed.
        /// </summary>
        public override void MagnifyWithEvent(NSEvent e)
        {
            var location = Util.ToDoublePoint(mainContainer.Container.ConvertPointFromView(e.LocationInWindow, null));
            var action = new ScanCanvas.InputDevices.MouseWheelMouseZoomAction(CanvasManager, location, e.Magnification);
            if(action.ChangeScale())
            {
                canvasManager.ScalePercent = action.ScalePercent;
                var s = action.ScrollSize;
                canvasManager.ScrollView.ScrollXY(s.W, s.H);
            }
        }
        #endregion

        /// <summary>
        /// Selection frames are checked before figures, and only the first hit gets the arrow
        /// cursor.
        /// </summary>
        void SetCursorBeforeContextMenuOpen()
        {
            var e = ScanCanvas.InputDevices.InputDevices.CreateMouseEventArgs(this.CanvasManager.Owner);
            // SelectionFrame
            var selectionView = selectionCanvasContainer.Container as SCLSelectionView;
            var selectionFrame = selectionView.FindSelectionFrameContainingPoint(e.SelectPosition);
            if(selectionFrame != null)
            {
                selectionView.SetCursor(SystemCursor);
                return;
            }
            // FreeForm（最前面のもののみ）
            var figure = CanvasContainer.FindFreeFormContainingPoint(CanvasManager.Owner, e.CanvasPosition);
            if(figure != null)
            {
                (figure.Figure as ScanCanvas.SCUIElements.SCUIElement).FigureView.SetCursor(SystemCursor);
            }
        }

        /// <summary>
        /// The flag is set before the cursor change, so a Control-click that comes in while the
        /// menu is opening is already ignored.
        /// </summary>
        internal void MenuWillOpen()
        {
            IsShowingContextMenu = true;
            SetCursorBeforeContextMenuOpen();
        }

        /// <summary>
        /// Both delays are in seconds; the cursor refresh at 0.05 runs before the flag clears at
        /// 0.1, and it still goes through because the flag only blocks Control-clicks.
        /// </summary>
        internal void MemuDidClose()
        {
            #pragma warning disable 4014
            // 以前はResetCursorRects()の中でIsShowingContextMenuを解除していたが、
            // ResetCursorRects()での処理順が保証されないため、メニュー閉じた時に解除するように変更した。
            // 0.1秒後にしているのは、選択図形操作時にマウスを離したタイミングでメニューが閉じるので
            // その直後にマウスが動いた場合のイベントを排除する為としています。

            Invoke(() => { IsShowingContextMenu = false; }, 0.1);

            // ResetCursorRectsでメニュー表示前のカーソル形状に戻す
            // ResetCursorRectが呼ばれないとカーソルが戻らないので、まず一定時間待つ
            Invoke(ForceUpdateCursor, 0.05);
        }

        /// <summary>
        /// マウスの動きのイベントを送出する
        /// </summary>
        /// <remarks>
        /// 発生の例：
        /// ユーザーの利便性を損なわない前提で、HighFiarCanvasCommandHelper.ResetCursorRectsを呼んでカーソルの形状を
        /// リセットしたい場合に他のキーが押されていたりメニューがOpenされていた等でResetCursorRectsが
        /// ハンドリングされない場合に、外部から強制的にResetCursorRectsさせる為に呼ばれます。
        /// </remarks>
        public void ForceUpdateCursor()
        {
            // Synthesizes a move at the current pointer position and sends it through the normal
            // move path, so each container sets its cursor again.
            var moveEvent = ScanCanvas.InputDevices.InputDevices.CreateMouseEventArgs(canvasManager.Owner);
            MouseMove(this, moveEvent);
        }

        /// <summary>
        /// 選択図形を新たに生成する際に使用するInkCanvasを閉じる
        /// </summary>
        /// <remarks>
        /// ScrollChangedによってcurrentPositionが編集される直前に呼ばれることを想定しています。
        /// </remarks>
        internal void CloseInkCanvas()
        {
            // Only the cached reference is dropped; the next visible mouse press fetches it again
            // from CanvasBack.
            inkCanvas = null;
        }

        /// <summary>
        /// When the caller is CanvasSettingOnZoom, the clip view's bounds origin is set directly
        /// and the base scrolling is skipped.
        /// </summary>
        public override void ScrollPoint(CGPoint aPoint)
        {
            if (Misc.Utils.CheckCaller("CanvasSettingOnZoom"))
            {
                // Scaleによる選択図形座標の調整に伴い、コンテンツビュー内の現在表示位置も調整しているため、
                // ScrollPointを走らせると表示位置がリセットされる為、自前で表示位置を調整している箇所のScrollPointを無効にしている。
                EnclosingScrollView.ContentView.SetBoundsOrigin(aPoint);
            }
            else  
            {
                base.ScrollPoint(aPoint);
            }
        }
    }
}
