/*
 * Implements INativeOperator for the Mac. It converts points between the canvas view and the
 * canvas root, and it routes raw AppKit mouse events to the canvas document view while a
 * path-input tool is active. Capture works through two event monitors held in fields. CaptureMouse
 * installs a global monitor for events sent to other apps and a local monitor for this app.
 * ReleaseMouseCapture removes both. Each captured event is turned into SCMouseEventArgs carrying
 * positions in several canvas layers, then dispatched by event type.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Structures;
using ScanCanvas.Tool;

namespace ScanCanvas
{
    /// <summary>
    /// ネイティブ操作
    /// </summary>
    public class NativeOperator : INativeOperator
    {
        /// <summary>
        /// キャンバスからディスプレイ座標に変換する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public DoublePoint CanvasToScreen(IManager manager, double x, double y)
        {
            // If either the view or the root is missing or of another type, a default-constructed
            // DoublePoint is returned.
            var pw = manager?.CanvasManager?.CanvasView as PanelWrapper;
            var canvasRoot = manager?.CanvasManager?.CanvasRoot as GridPanel;
            if (pw == null || canvasRoot == null) return new DoublePoint();

            // Converts a point from the PanelWrapper's container into the coordinate space of the
            // root grid's container.
            return pw.Container.ConvertPointToView(new CoreGraphics.CGPoint(x, y), canvasRoot.Container).ToDoublePoint();
        }
        
        /// <summary>
        /// ディスプレイからキャンバス座標に変換する
        /// </summary>
        /// <param name="manager"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public DoublePoint ScreenToCanvas(IManager manager, double x, double y)
        {
            var pw = manager?.CanvasManager?.CanvasView as PanelWrapper;
            var canvasRoot = manager?.CanvasManager?.CanvasRoot as GridPanel;
            if (pw == null || canvasRoot == null) return new DoublePoint();

           // The reverse of CanvasToScreen: from the root container into the PanelWrapper
           // container.
           return canvasRoot.Container.ConvertPointToView(new CoreGraphics.CGPoint(x, y), pw.Container).ToDoublePoint();
        }


        /// <summary>
        /// カーソルキャプチャー
        /// </summary>
        /// <param name="canvas"></param>
        public void CaptureMouse(ICanvasContainer canvas)
        {
            // Capture is only started while the current tool is ToolInputPath; otherwise nothing
            // is installed.
            if (!(canvas.Owner.Owner.ToolManager.Current is ToolInputPath)) { return; }
            // A null field means no monitor of that kind is installed, so repeated calls do not
            // stack monitors.
            if (globalEventMonitor == null) { GlobalCaptureMouse(canvas); }
            if (localEventMonitor == null) { LocalCaptureMouse(canvas); }
        }

        /// <summary>
        /// These stay set until ReleaseMouseCapture removes the monitors and clears them, which
        /// allows a later capture to install new ones.
        /// </summary>
        Foundation.NSObject globalEventMonitor;
        Foundation.NSObject localEventMonitor;

        /// <summary>
        /// このアプリ外でのマウスイベントをキャプチャする
        /// </summary>
        /// <param name="canvas"></param>
        private void GlobalCaptureMouse(ICanvasContainer canvas)
        {
            // The temporary cursor object is disposed when the using block ends, right after the
            // monitor is registered.
            using (var cover = canvas.Owner.CanvasRoot.GetContainer<ICursorView>().ChangeCursorTemporary())
            {
                var mask = AppKit.NSEventMask.LeftMouseDown | AppKit.NSEventMask.LeftMouseUp | AppKit.NSEventMask.MouseMoved | AppKit.NSEventMask.LeftMouseDragged;
                // A global monitor only observes events sent to other applications and cannot
                // change them; its handler has no return value.
                this.globalEventMonitor = AppKit.NSEvent.AddGlobalMonitorForEventsMatchingMask(mask, (AppKit.NSEvent theEvent) =>
                {
                    ExecCaptureingMouseEvent(canvas, theEvent);
                });
            }
        }

        /// <summary>
        /// このアプリ内でのマウスイベントをキャプチャする
        /// </summary>
        /// <param name="canvas"></param>
        private void LocalCaptureMouse(ICanvasContainer canvas)
        {
            var mask = AppKit.NSEventMask.LeftMouseDown | AppKit.NSEventMask.LeftMouseUp | AppKit.NSEventMask.MouseMoved | AppKit.NSEventMask.LeftMouseDragged;
            localEventMonitor =  AppKit.NSEvent.AddLocalMonitorForEventsMatchingMask(mask, (AppKit.NSEvent theEvent) =>
            {
                ExecCaptureingMouseEvent(canvas, theEvent);
                // Returning null swallows the event, so normal AppKit dispatch does not see it and
                // it is handled only through ExecCaptureingMouseEvent. A left click while the app
                // is inactive activates the app and is passed on.
                if (theEvent.Type == AppKit.NSEventType.LeftMouseDown && !AppKit.NSApplication.SharedApplication.Active)
                {
                    AppKit.NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
                    return theEvent;
                }
                else
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// キャプチャしたマウスイベントを実行する
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="theEvent"></param>
        private void ExecCaptureingMouseEvent(ICanvasContainer canvas, AppKit.NSEvent theEvent)
        {
            // Both monitors share this path, so in-app and out-of-app events produce the same
            // calls on the document view.
            var documentView = GetDocumentView(canvas);
            var nativeEventArgs = this.CreateSCMouseEventArgs(canvas, theEvent, documentView, documentView.Window);

            switch (theEvent.Type)
            {
                case AppKit.NSEventType.MouseMoved:
                    documentView.MouseMove(this, nativeEventArgs);
                    break;
                case AppKit.NSEventType.LeftMouseDown:
                    documentView.MouseDown(this, nativeEventArgs, false);
                    break;
                case AppKit.NSEventType.LeftMouseUp:
                    documentView.MouseUp(this, nativeEventArgs);
                    break;
                case AppKit.NSEventType.LeftMouseDragged:
                    documentView.MouseDragged(this, nativeEventArgs);
                    break;
            }
        }

        /// <summary>
        /// カーソルキャプチャーを解除する
        /// </summary>
        /// <param name="canvas"></param>
        public void ReleaseMouseCapture(ICanvasContainer canvas)
        {
            // Each monitor is removed independently, so this is harmless when neither or only one
            // is installed.
            if (this.globalEventMonitor != null)
            {
                AppKit.NSEvent.RemoveMonitor(this.globalEventMonitor);
                this.globalEventMonitor = null;
            }

            if (this.localEventMonitor != null)
            {
                AppKit.NSEvent.RemoveMonitor(this.localEventMonitor);
                this.localEventMonitor = null;
            }
        }

        /// <summary>
        /// ドキュメントを取得する
        /// </summary>
        /// <param name="canvas"></param>
        /// <returns></returns>
        private static SCLCanvasGroupDocumentView GetDocumentView(ICanvasContainer canvas)
        {
            // Expects the scroll view to be a ScrollViewerWrapper.
            return (canvas.Owner.ScrollView as ScrollViewerWrapper).DocumentView;
        }

        /// <summary>
        /// SCClickEventArgsを生成する
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="theEvent"></param>
        /// <param name="docView"></param>
        /// <param name="window"></param>
        /// <returns></returns>
        private SCMouseEventArgs CreateSCMouseEventArgs(ICanvasContainer canvas, AppKit.NSEvent theEvent, SCLCanvasGroupDocumentView docView, AppKit.NSWindow window )
        {
            // スクリーンで考慮すべきは、フレームワーク提供ビューの外でマウス操作を行うこと。
            // 扱い安さの点から、マウスを左下にしたグローバル座標が欲しい。
            // スクリーン座標へ変換する
            CoreGraphics.CGPoint screenPoint;
            // An event with a window is converted from window to screen coordinates through a
            // zero-size rectangle. An event without a window, as from the global monitor, already
            // carries screen coordinates in LocationInWindow.
            if (theEvent.Window != null)
            {
                CoreGraphics.CGRect windowRect = theEvent.Window.ConvertRectToScreen(new CoreGraphics.CGRect(theEvent.LocationInWindow, new CoreGraphics.CGSize(0, 0)));
                screenPoint = windowRect.Location;
            }
            else
            {
                screenPoint = theEvent.LocationInWindow;
            }

            // スクリーンからドキュメントビューへ変換する
            CoreGraphics.CGPoint viewPointInWin = docView.Window.ConvertScreenToBase(screenPoint);
            // Passing null converts from the window's base coordinates into the document view.
            CoreGraphics.CGPoint viewPoint = docView.ConvertPointFromView(viewPointInWin, null);

            var oldEventArgs = new MouseEventArgs(theEvent, docView, false)
            {
                GlobalPosition = new DoublePoint(viewPoint.X, viewPoint.Y),
            };

            var eventArgs = new SCMouseEventArgs()
            {
                Handled = false,
            };

            ScanCanvas.InputDevices.InputDevices.SetMouseButton(eventArgs, theEvent);

            // Window base coordinates grow upward, so Y is flipped against the frame height: with
            // a height of 800, y = 100 becomes 700.
            eventArgs.GlobalPosition = new DoublePoint(viewPointInWin.X, window.Frame.Height - viewPointInWin.Y);
            eventArgs.LocalPosition = new DoublePoint(viewPoint.X, viewPoint.Y);

            var canvasManager = canvas.Owner.Owner.CanvasManager;
            double scale = canvasManager.Scale;
            DoublePoint canvasScrollPos = ViewSize.GetOrigin(canvasManager); 

            CoreGraphics.CGPoint selPoint = canvas.Owner.CanvasSelect.GetContainer<AppKit.NSView>().ConvertPointFromView(viewPointInWin, null);
            // The scroll origin is in canvas units, so it is multiplied by the zoom. For example,
            // with origin (50, 20), scale 2 and point (300, 100), the result is (200, 60).
            eventArgs.SelectPosition = new DoublePoint(selPoint.X - canvasScrollPos.X * scale, selPoint.Y - canvasScrollPos.Y * scale);

            CoreGraphics.CGPoint rootPoint = canvas.Owner.CanvasRoot.GetContainer<AppKit.NSView>().ConvertPointFromView(viewPointInWin, null);
            eventArgs.RootPosition = new DoublePoint(rootPoint.X, rootPoint.Y);

            CoreGraphics.CGPoint backPoint = canvas.Owner.CanvasBack.GetContainer<AppKit.NSView>().ConvertPointFromView(viewPointInWin, null);
            // Here the scroll origin is subtracted unscaled: point (300, 100) with origin (50, 20)
            // gives (250, 80).
            eventArgs.CanvasPosition = new DoublePoint(backPoint.X - canvasScrollPos.X, backPoint.Y - canvasScrollPos.Y);

            return eventArgs;
        }

        /// <summary>
        ///  パス上のポイントの場所を示すイメージを作成する
        /// </summary>
        public IPathFigureMark CreatePathFigureMark(IManager manager)
        {
            // A new mark is created on every call.
            return new SCUIElements.PathFigureMark(manager);
        }
    }
}
