/*
 * Provides two sources of a global mouse position behind IMouseEventPosition. MouseEventSelf takes
 * the pointer position once, when constructed. MouseEventArgs derives the position from an AppKit
 * event, converted into the coordinates of a given view.
 */
using AppKit;
using CoreGraphics;
using ScanCanvas.ImageTrace;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas
{
    /// <summary>
    /// 自分自身がマウスイベントを発行するための抽象化
    /// </summary>
    public class MouseEventSelf : IMouseEventPosition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MouseEventSelf()
        {
            // Captured once; later pointer movement does not change it.
            GlobalPosition = Global.InputDevices.Mouse.GetPosition();
        }

        /// <summary>
        /// グローバル座標
        /// </summary>
        /// <returns></returns>
        public DoublePoint GlobalPosition { get; }
    }

    public class MouseEventArgs : IMouseEventPosition
    {
        public NSEvent Event { get; }
        public NSView GlobalView { get;}
        public DoublePoint GlobalPosition { get;  set; }
        public bool IsTouchEvent { get; private set; } = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MouseEventArgs(NSEvent theEvent, NSView view, bool isTouchEvent = false)
        {
            Event = theEvent;
            GlobalView = view; 
            IsTouchEvent = isTouchEvent;
            // A null source view makes AppKit treat the point as window coordinates, so the event
            // location ends up in the given view's own space.
            var loc =  view.ConvertPointFromView(theEvent.LocationInWindow, null);
            GlobalPosition = new DoublePoint(loc.X, loc.Y);
        }
    }
}
