/*
 * Lets a window scroll sideways on tilt-wheel and horizontal scroll messages by hooking its Win32
 * message loop. The hook goes in once the window's HwndSource exists and comes out on detach. Each
 * message it handles is sent to the ScrollViewer that is an ancestor of the element directly under
 * the mouse, and nothing happens when there is none.
 */
using TORMENEX.Utils;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace RenveLor.Wpf.Views.Behavior
{
    public class HorizontalScrollableBehavior : Behavior<Window>
    {
        private const int WM_MOUSEHWHEEL = 0x020E;
        private const int WM_HSCROLL = 0x0114;
        private const double scrollFactor = 3;
        protected override void OnAttached() {
            base.OnAttached();

            // The window's HwndSource exists only after SourceInitialized, so the message hook is
            // added from that handler instead of here.
            AssociatedObject.SourceInitialized += AssociatedObjectOnSourceInitialized;
        }

        protected override void OnDetaching() {
            base.OnDetaching();

            var source = PresentationSource.FromVisual(AssociatedObject) as HwndSource;
            source?.RemoveHook(Hook);
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            switch (msg) {
                case WM_HSCROLL:
                    // For WM_HSCROLL the low word of wParam holds the scroll request and for
                    // WM_MOUSEHWHEEL the high word holds the signed tilt; unchecked cuts the
                    // 64-bit value to int without throwing.
                    OnHScroll(LOWORD(unchecked((int)wParam.ToInt64())));
                    return new IntPtr(1);
                case WM_MOUSEHWHEEL:
                    OnMouseTilt(HIWORD(unchecked((int)wParam.ToInt64())));
                    return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Casting the masked 16 bits to short makes values from 0x8000 up negative, so 0xFF88
        /// becomes -120 and a leftward tilt keeps its sign.
        /// </summary>
        private static short HIWORD(int val) {
            return (short)((val >> 16) & 0xFFFF);
        }

        private static short LOWORD(int val) {
            return (short)(val & 0xFFFF);
        }

        /// <summary>
        /// Found afresh on every access by walking up from the element under the mouse.
        /// </summary>
        private ScrollViewer ScrollViewer => TreeHelper.FindAncestor<ScrollViewer>(Mouse.DirectlyOver as DependencyObject);

        private void OnMouseTilt(int tilt) {
            // A tilt of 120 gives 120 / 30 * 3 = 12 units; positive values raise the offset.
            double horizontalAmount = tilt / 30d * scrollFactor; // one step seems to be 30

            if (ScrollViewer == null) {
                return;
            }

            ScrollViewer?.ScrollToHorizontalOffset(ScrollViewer.HorizontalOffset + horizontalAmount);
        }

        private void OnHScroll(int param)
        {
            if (ScrollViewer == null) {
                return;
            }

            // Only line and page requests in either direction are acted on; any other request code
            // is ignored.
            switch ((ScrollBarParam)param) {
                case ScrollBarParam.SB_LINELEFT:
                    ScrollViewer?.LineLeft();
                    break;
                case ScrollBarParam.SB_PAGELEFT:
                    ScrollViewer?.PageLeft();
                    break;
                case ScrollBarParam.SB_LINERIGHT:
                    ScrollViewer?.LineRight();
                    break;
                case ScrollBarParam.SB_PAGERIGHT:
                    ScrollViewer?.PageRight();
                    break;
                default:
                    return;
            }
        }

        private void AssociatedObjectOnSourceInitialized(object o, EventArgs e) {
            var source = PresentationSource.FromVisual(AssociatedObject) as HwndSource;
            source?.AddHook(Hook);
        }
    }
}
