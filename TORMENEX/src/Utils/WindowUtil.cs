/*
 * Removes the icon from a window's title bar with Win32 calls. The window gets the
 * dialog-modal-frame extended style, its frame is refreshed so the style takes effect, and both of
 * its icons are cleared. The window must already have a native handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace TORMENEX.Utils;

public static class WindowUtil
{
	private const int GWL_EXSTYLE = -20;
	private const int WS_EX_DLGMODALFRAME = 0x00000001;
	private const int SWP_NOSIZE = 0x0001;
	private const int SWP_NOMOVE = 0x0002;
	private const int SWP_NOZORDER = 0x0004;
	private const int SWP_FRAMECHANGED = 0x0020;
	private const uint WM_SETICON = 0x0080;

	[DllImport("user32.dll")]
	private static extern int GetWindowLong(IntPtr hwnd, int index);

	[DllImport("user32.dll")]
	private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

	[DllImport("user32.dll")]
	private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

	[DllImport("user32.dll")]
	private static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

	public static void HideIcon(Window window)
	{
		var hwnd = new WindowInteropHelper(window).Handle;
		var exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
		// OR-ing keeps the extended style bits already set.
		SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_DLGMODALFRAME);
		// FRAMECHANGED makes Windows recalculate the frame with the new style, and the other flags
		// keep position, size and z-order unchanged.
		SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
		// Sending WM_SETICON with a null icon for wParam 1 (large) and then 0 (small) clears both
		// icons.
		SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
		SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
	}
}
