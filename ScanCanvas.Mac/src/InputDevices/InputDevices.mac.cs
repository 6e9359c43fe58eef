/*
 * Translates AppKit mouse events into SCMouseEventArgs for the canvas, and holds the keyboard and
 * mouse devices. CreateMouseArgs passes an event's view and NSEvent to SetMouseArgsProperties.
 * That method sets the button through SetMouseButton. It then fills each position field by
 * converting the event's window location into the coordinate space of a canvas layer through
 * GetCanvasPos. CreateMouseEventArgs builds the select and canvas positions in the same way from
 * the pointer's current location when no event is at hand.
 */
using System;
using AppKit;
using CoreGraphics;
using ScanCanvas.Canvas;
using ScanCanvas.InputDevices.Monitoring;
using ScanCanvas.Structures;

namespace ScanCanvas.InputDevices {
    public class InputDevices : IInputDevices {
        public IKeyboardDevice Keyboard {
            get;
            private set;
        }
        public IMouseDevice Mouse {
            get;
            private set;
        }
        /// <summary>
        /// Each instance creates its own keyboard and mouse device, and the private setters keep
        /// them fixed afterwards.
        /// </summary>
        public InputDevices() {
            Keyboard = new KeyboardDevice();
            Mouse = new MouseDevice();
        }
        public static SCMouseEventArgs CreateMouseArgs(IManager manager, MouseEventArgs e) {
            var args = new SCMouseEventArgs();
            args.Handled = false;
            SetMouseArgsProperties(manager, args, e.GlobalView, e.Event);
            return args;
        }
        static void SetMouseArgsProperties(IManager manager, SCMouseEventArgs args, NSView view, NSEvent theEvent) {
            SetMouseButton(args, theEvent);
            // AppKit window coordinates grow upward from the bottom, so Y is flipped against the
            // window frame height to get a top-down position: with a 600-high frame and a window Y
            // of 100, GlobalPosition.Y is 500.
            args.GlobalPosition = new DoublePoint(theEvent.LocationInWindow.X, theEvent.Window.Frame.Height - theEvent.LocationInWindow.Y);
            // A null source view means the point is converted from window coordinates into this
            // view's own coordinates.
            var p = view.ConvertPointFromView(theEvent.LocationInWindow, null);
            DoublePoint origin = ViewSize.GetOrigin(manager.CanvasManager);
            double scale = manager.CanvasManager.Scale;
            args.LocalPosition = new DoublePoint(p.X, p.Y);
            DoublePoint pt = GetCanvasPos(manager?.CanvasManager.CanvasSelect, theEvent);
            // The canvas origin is multiplied by the zoom scale for the select layer but not for
            // the back canvas below. With origin (10, 20), scale 2 and layer points of (100, 100),
            // SelectPosition is (80, 60) and CanvasPosition is (90, 80).
            args.SelectPosition = new DoublePoint(pt.X - origin.X * scale, pt.Y - origin.Y * scale);
            // RootPosition is the root layer position with no origin offset applied.
            args.RootPosition = (GetCanvasPos(manager?.CanvasManager.CanvasRoot, theEvent));
            pt = (GetCanvasPos(manager?.CanvasManager.CanvasBack, theEvent));
            args.CanvasPosition = new DoublePoint(pt.X - origin.X, pt.Y - origin.Y);
        }
        static DoublePoint GetCanvasPos(IPanelWrapper canvas, NSEvent theEvent) {
            return GetCanvasPos(canvas, theEvent.LocationInWindow);
        }
        /// <summary>
        /// Converts a window point into the coordinates of the panel's container view. A canvas
        /// that is null or is not a PanelWrapper yields a default-constructed DoublePoint instead.
        /// </summary>
        static DoublePoint GetCanvasPos(IPanelWrapper canvas, CGPoint point) {
            var panel = canvas as PanelWrapper;
            if (panel != null) {
                return panel.Container.ConvertPointFromView(point, null).ToDoublePoint();
            } else {
                return new DoublePoint();
            }
        }
        internal static void SetMouseButton(SCMouseEventArgs args, NSEvent theEvent) {
            // Button starts as Unsupport and ButtonState is left untouched. Event types not
            // matched below, such as plain mouse moves, keep that result.
            args.Button = MouseButton.Unsupport;
            var type = theEvent.Type;
            // 参考官方写法https://developer.apple.com/documentation/objectivec/1418320-nsobject_cocoa_event_handling_meth
            switch (type) {
            // A drag counts as a press because the button is held for the whole drag.
            case NSEventType.LeftMouseDown:
            case NSEventType.LeftMouseDragged:
                args.Button = MouseButton.Left;
                args.ButtonState = MouseButtonState.Pressed;
                break;
            case NSEventType.LeftMouseUp: //左键点击抬起事件
                args.Button = MouseButton.Left;
                args.ButtonState = MouseButtonState.Released;
                break;
            case NSEventType.RightMouseDown:
            case NSEventType.RightMouseDragged:
                args.Button = MouseButton.Right;
                args.ButtonState = MouseButtonState.Pressed;
                break;
            case NSEventType.RightMouseUp:
                args.Button = MouseButton.Right;
                args.ButtonState = MouseButtonState.Released;
                break;
            case NSEventType.MouseEntered:
            case NSEventType.MouseExited:
                // Enter and exit events carry no button, so the held buttons are read from a bit
                // mask: bit 0 is the left button and bit 1 the right. Left wins when both are
                // held, and ButtonState is not set in this case.
                if ((NSEvent.CurrentPressedMouseButtons & ((nuint)1 << 0)) > 0) {
                    args.Button = MouseButton.Left;
                } else if ((NSEvent.CurrentPressedMouseButtons & ((nuint)1 << 1)) > 0) {
                    args.Button = MouseButton.Right;
                }
                break;
            // Gesture events are reported as a pressed middle button.
            case NSEventType.Gesture:
                args.Button = MouseButton.Middle;
                args.ButtonState = MouseButtonState.Pressed;
                break;
            }
        }
        /// <summary>
        /// Builds positions from the pointer's current screen location rather than from an event.
        /// Only GlobalPosition, SelectPosition and CanvasPosition are set. Null is returned when
        /// the back canvas's view is not in a window.
        /// </summary>
        public static SCMouseEventArgs CreateMouseEventArgs(IManager manager) {
            var window = manager.CanvasManager.CanvasBack.GetContainer<NSView>().Window;
            if (window == null) {
                return null;
            }

            var args = new SCMouseEventArgs();
            CGPoint point = NSEvent.CurrentMouseLocation;
            // The screen point is first mapped into window coordinates, so the same Y flip and
            // layer conversions used for events apply.
            CGPoint locationInWindow = window.ConvertPointFromScreen(point);
            args.GlobalPosition = new DoublePoint(locationInWindow.X, window.Frame.Height - locationInWindow.Y);

            DoublePoint origin = ViewSize.GetOrigin(manager.CanvasManager);
            double scale = manager.CanvasManager.Scale;
            DoublePoint pt = GetCanvasPos(manager.CanvasManager.CanvasSelect, locationInWindow);
            args.SelectPosition = new DoublePoint(pt.X - origin.X * scale, pt.Y - origin.Y * scale);
            pt = GetCanvasPos(manager.CanvasManager.CanvasBack, locationInWindow);
            args.CanvasPosition = new DoublePoint(pt.X - origin.X, pt.Y - origin.Y);
            return args;
        }
    }
}
