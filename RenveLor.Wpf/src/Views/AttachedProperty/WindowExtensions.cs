/*
 * Lets XAML choose the caption buttons of a Window through an attached ControlBoxes value. On each
 * change, the window's native style is read and written through the user32 GetWindowLong and
 * SetWindowLong calls. The minimize box, maximize box and system menu bits are each set or cleared
 * from the matching flag. The native handle exists only after the window has loaded, so an earlier
 * change is deferred to the Loaded event.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace RenveLor.Wpf.Views.AttachedProperty
{
	public static class WindowExtensions
	{
		#region DependencyPropreties

		// Using a DependencyProperty as the backing store for ControlBoxes.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ControlBoxesProperty =
			DependencyProperty.RegisterAttached("ControlBoxes", typeof(ControlBoxes), typeof(WindowExtensions),
				new PropertyMetadata(ControlBoxes.None, new PropertyChangedCallback(controlBoxesChanged)));

		public static void SetControlBoxes(DependencyObject dp, ControlBoxes value)
		{
			dp.SetValue(ControlBoxesProperty, value);
		}

		public static ControlBoxes GetControlBoxes(DependencyObject dp)
		{
			return (ControlBoxes)dp.GetValue(ControlBoxesProperty);
		}

		#endregion

		/// <summary>
		/// Win32 style bits for the system menu, minimize box and maximize box; GWL_STYLE selects
		/// the style value in the Get/SetWindowLong calls.
		/// </summary>
		private const uint WS_SYSMENU = 0x00080000;
		private const uint WS_MINIMIZEBOX = 0x00020000;
		private const uint WS_MAXIMIZEBOX = 0x00010000;
		private const int GWL_STYLE = -16;

		private static void controlBoxesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var window = o as Window;
			// The property has no effect on anything that is not a Window.
			if(window == null)
			{
				return;
			}

			var cb = (ControlBoxes)e.NewValue;

			// Each change made before loading adds another handler; they run in order at load, so
			// the last value set wins.
			if(!window.IsLoaded)
			{
				window.Loaded += (sender, ea) =>
				{
					updateStyleOfWindow(cb, window);
				};
			}
			else
			{
				updateStyleOfWindow(cb, window);
			}
		}

		private static void updateStyleOfWindow(ControlBoxes cb, Window window)
		{
			var hsrc = PresentationSource.FromVisual(window) as HwndSource;
			var WindowHandle = hsrc.Handle;

			var flags = NativeMethods.GetWindowLong(WindowHandle, GWL_STYLE);
			var newFlags = updateFlags(cb, flags);

			// The style is written back only when a bit actually changed.
			if(flags != newFlags)
			{
				NativeMethods.SetWindowLong(WindowHandle, GWL_STYLE, newFlags);
			}
		}

		/// <summary>
		/// Each bit is decided on its own flag: Minimize|Control on a window that has all three
		/// bits keeps the minimize box and system menu and clears the maximize box.
		/// </summary>
		private static uint updateFlags(ControlBoxes cb, uint flags)
		{
			if(cb.HasFlag(ControlBoxes.Minimize))
			{
				flags = flags | WS_MINIMIZEBOX;
			}
			else
			{
				flags = flags & ~WS_MINIMIZEBOX;
			}

			if(cb.HasFlag(ControlBoxes.Maximize))
			{
				flags = flags | WS_MAXIMIZEBOX;
			}
			else
			{
				flags = flags & ~WS_MAXIMIZEBOX;
			}

			if(cb.HasFlag(ControlBoxes.Control))
			{
				flags = flags | WS_SYSMENU;
			}
			else
			{
				flags = flags & ~WS_SYSMENU;
			}

			return flags;
		}

		#region DLLImport
		internal static class NativeMethods
		{
			[DllImport("user32")]
			public static extern uint GetWindowLong(IntPtr hWnd, Int32 index);

			[DllImport("user32")]
			public static extern uint SetWindowLong(IntPtr hWnd, Int32 index, uint dwLong);
		}
		#endregion
	}
}
