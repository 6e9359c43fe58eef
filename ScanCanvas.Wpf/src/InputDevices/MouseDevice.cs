using System.Windows;
using System.Windows.Input;
using ScanCanvas.Structures;
using WinMouseButton = System.Windows.Input.MouseButton;
using WinMouseButtonState = System.Windows.Input.MouseButtonState;

namespace ScanCanvas.InputDevices
{
    /// <summary>
    /// WPFのマウスです。It also turns WPF mouse events into the engine's mouse arguments.
    /// </summary>
    public class MouseDevice : IMouseDevice
    {
        CursorTypes mCursor = CursorTypes.Arrow;

        /// <summary>
        /// 現在のカーソル。Setting shows the cursor at once, like a cursor set by WPF's QueryCursor;
        /// the next mouse move lets the element under the mouse choose again. None leaves the
        /// current cursor alone.
        /// </summary>
        public CursorTypes Cursor
        {
            get { return mCursor; }
            set
            {
                mCursor = value;
                var cursor = ToCursor(value);
                if (cursor != null)
                {
                    Mouse.SetCursor(cursor);
                }
            }
        }

        /// <summary>
        /// 登録されたカーソル
        /// </summary>
        public IUserCursor UserCursor { get; set; }

        public MouseDevice()
        {
            UserCursor = new UserCursor();
        }

        /// <summary>
        /// 画面上のマウスの位置。Measured through the main window; without one the origin is
        /// returned.
        /// </summary>
        public DoublePoint GetPosition()
        {
            var window = Application.Current?.MainWindow;
            if (window == null || PresentationSource.FromVisual(window) == null)
            {
                return new DoublePoint();
            }
            var p = window.PointToScreen(Mouse.GetPosition(window));
            return new DoublePoint(p.X, p.Y);
        }

        /// <summary>
        /// カーソルの種類か登録名からWPFのカーソルを得ます。A registered cursor wins; a
        /// CursorTypes value falls back to the system cursor of that shape, None to null.
        /// Unregistered names give null.
        /// </summary>
        internal static System.Windows.Input.Cursor ToCursor(object name)
        {
            if (Global.UserCursor?.GetCursor(name) is System.Windows.Input.Cursor user)
            {
                return user;
            }
            if (!(name is CursorTypes type))
            {
                return null;
            }
            switch (type)
            {
                case CursorTypes.None:
                    return null;
                case CursorTypes.Cross:
                    return Cursors.Cross;
                case CursorTypes.IBeam:
                    return Cursors.IBeam;
                case CursorTypes.No:
                    return Cursors.No;
                case CursorTypes.Size:
                    return Cursors.SizeAll;
                case CursorTypes.SizeNESW:
                    return Cursors.SizeNESW;
                case CursorTypes.SizeNS:
                    return Cursors.SizeNS;
                case CursorTypes.SizeNWSE:
                    return Cursors.SizeNWSE;
                case CursorTypes.SizeWE:
                    return Cursors.SizeWE;
                case CursorTypes.Wait:
                    return Cursors.Wait;
                case CursorTypes.Hand:
                    return Cursors.Hand;
                default:
                    return Cursors.Arrow;
            }
        }

        /// <summary>
        /// WPFのマウスイベントから引数を作ります。
        /// </summary>
        public static SCMouseEventArgs CreateMouseArgs(IManager manager, IInputElement element, MouseEventArgs e)
        {
            var args = new SCMouseEventArgs();
            SetMouseArgsProperties(manager, args, element, e);
            return args;
        }

        /// <summary>
        /// WPFのマウスイベントの内容を引数に写します。A button event names its own button; any
        /// other event reports the first pressed button, left before right before middle. The
        /// positions are taken relative to the window (global), the element (local), the
        /// selection canvas, the root grid and the figure canvas, whose origin is the canvas
        /// origin. Without a manager only the first two are set.
        /// </summary>
        public static void SetMouseArgsProperties(IManager manager, SCMouseEventArgs args, IInputElement element, MouseEventArgs e)
        {
            if (e is MouseButtonEventArgs be)
            {
                args.Button = ToButton(be.ChangedButton);
                args.ButtonState = be.ButtonState == WinMouseButtonState.Pressed ? MouseButtonState.Pressed : MouseButtonState.Released;
            }
            else
            {
                args.Button = e.LeftButton == WinMouseButtonState.Pressed ? MouseButton.Left
                    : e.RightButton == WinMouseButtonState.Pressed ? MouseButton.Right
                    : e.MiddleButton == WinMouseButtonState.Pressed ? MouseButton.Middle
                    : MouseButton.None;
                args.ButtonState = args.Button == MouseButton.None ? MouseButtonState.Released : MouseButtonState.Pressed;
            }

            args.GlobalPosition = e.GetPosition(null).ToDoublePoint();
            args.LocalPosition = e.GetPosition(element).ToDoublePoint();
            var canvasManager = manager?.CanvasManager;
            if (canvasManager == null)
            {
                return;
            }
            args.SelectPosition = GetPosition(canvasManager.CanvasSelect, e);
            args.RootPosition = GetPosition(canvasManager.CanvasRoot, e);
            args.CanvasPosition = GetPosition(canvasManager.CanvasView, e);
        }

        private static DoublePoint GetPosition(IViewWrapper panel, MouseEventArgs e)
        {
            var container = panel?.GetContainer<UIElement>();
            return container == null ? new DoublePoint() : e.GetPosition(container).ToDoublePoint();
        }

        private static MouseButton ToButton(WinMouseButton button)
        {
            switch (button)
            {
                case WinMouseButton.Left:
                    return MouseButton.Left;
                case WinMouseButton.Right:
                    return MouseButton.Right;
                case WinMouseButton.Middle:
                    return MouseButton.Middle;
                case WinMouseButton.XButton1:
                    return MouseButton.XButton1;
                default:
                    return MouseButton.XButton2;
            }
        }
    }
}
