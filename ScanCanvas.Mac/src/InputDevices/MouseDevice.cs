/*
 * Implements the mouse device on macOS. The current cursor is read and set through NSCursor and
 * mapped to CursorTypes by MouseCursorUtils. The position comes from the global mouse location,
 * and the device creates its own UserCursor registry. The static helpers fill SCMouseEventArgs
 * with the button always set to None, copying either only the global position or all five
 * positions from other args.
 */
using ScanCanvas.Canvas;
using ScanCanvas.Geometry;
using ScanCanvas.Global;
using ScanCanvas.Structures;
using AppKit;
using CoreGraphics;

namespace ScanCanvas.InputDevices
{
    public class MouseDevice : IMouseDevice
    {
        public static NSCursor RawCursor
        {
            get
            {
                return NSCursor.CurrentCursor;
            }
            set
            {
                // Setting null is ignored, so the current cursor stays.
                value?.Set();
            }
        }
        public CursorTypes Cursor
        {
            get
            {
                return MouseCursorUtils.CursorToCursorType(RawCursor);
            }
            set
            {
                RawCursor = MouseCursorUtils.CursorTypeToCursor(value);
            }
        }

        public IUserCursor UserCursor { get; set; }

        public object ObjectAt { get; }

        public DoublePoint GetPosition()
        {
            // Screen coordinates as AppKit reports them, with the origin at the bottom-left of the
            // main screen.
            CGPoint pos = NSEvent.CurrentMouseLocation;
            return new DoublePoint(pos.X, pos.Y);
        }

        public MouseDevice()
        {
            UserCursor = new UserCursor();
        }

        public static SCMouseEventArgs CreateMouseArgs(IManager manager, IMouseEventPosition e)
        {
            SCMouseEventArgs args = new SCMouseEventArgs();
            SetMouseArgsProperties(manager, args, e);
            return args;
        }

        public static void SetMouseArgsProperties(IManager manager, SCMouseEventArgs args, IMouseEventPosition e)
        {
            // Only the global position is copied here; local, select, root and canvas positions
            // keep their previous values.
            args.Button = MouseButton.None;
            args.GlobalPosition = e.GlobalPosition;
        }

        public static void SetMouseArgsProperties(IManager manager, SCMouseEventArgs args, SCMouseEventArgs e)
        {
            args.Button = MouseButton.None;
            args.GlobalPosition = e.GlobalPosition;
            args.LocalPosition = e.LocalPosition;
            args.SelectPosition = e.SelectPosition;
            args.RootPosition = e.RootPosition;
            args.CanvasPosition = e.CanvasPosition;
        }
    }
}
