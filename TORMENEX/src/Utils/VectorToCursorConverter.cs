/*
 * Turns a XAML vector resource into a Win32 cursor. The resource is loaded as a FrameworkElement
 * and rendered at the system cursor size scaled to screen DPI. Its hot spot, read from the
 * element's Tag, is scaled into pixels. A one-entry cursor header is written, followed by the
 * PNG-encoded bitmap, and Cursor is built from that stream. Failures in loading or rendering
 * propagate, while any failure while building the cursor gives the Arrow cursor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace TORMENEX.Utils;

public static class VectorToCursorConverter
{
	private static readonly float DefaultDpi = 96.0f;

	/// <summary>
	/// Pack = 1 removes padding, so the header takes 6 bytes and the entry 16, 22 bytes in all,
	/// matching the icon directory layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct ICONDIR
	{
		public ushort idReserved;
		public ushort idType;
		public ushort idCount;
		/// <summary>
		/// Only one entry is embedded, so the header holds it inline rather than as an array.
		/// </summary>
		public ICONDIRENTRY idEntry;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	private struct ICONDIRENTRY
	{
		public byte Width;
		public byte Height;
		public byte ColorCount;
		public byte Reserved;
		public ushort HotSpotX;
		public ushort HotSpotY;
		public uint BytesInRes;
		public uint ImageOffset;
	}

	public static Cursor Convert(Uri uri)
	{
		var visual = GetVisual(uri);
		var bitmap = CreateImage(visual);
		var hotSpot = GetHotSpot(visual, bitmap);
		return CreateCursor(bitmap, hotSpot);
	}

	private static FrameworkElement GetVisual(System.Uri uri)
	{
		using (Stream? stream = System.Windows.Application.GetResourceStream(uri).Stream)
		{
			return (XamlReader.Load(stream) as FrameworkElement)!;
		}
	}

	private static BitmapSource CreateImage(FrameworkElement item)
	{
		// DPI値を取得するため、Graphicsオブジェクトを取得する
		using (var g = Graphics.FromHwnd(IntPtr.Zero))
		{
			var dpiX = g.DpiX;
			var dpiY = g.DpiY;

			item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			item.Arrange(new Rect(item.DesiredSize));

			// Pixel size is the system cursor size scaled by DPI, for example 32 at 144 DPI gives
			// 48. The bitmap DPI makes the element fill that size: a 16-wide element at 32/16*144
			// = 288 DPI covers 16*288/96 = 48 pixels.
			var bitmap = new RenderTargetBitmap(
				(int)Math.Round(SystemParameters.CursorWidth * dpiX / DefaultDpi),
				 (int)Math.Round(SystemParameters.CursorHeight * dpiY / DefaultDpi),
				SystemParameters.CursorWidth / item.Width * dpiX,
				SystemParameters.CursorHeight / item.Height * dpiY,
				PixelFormats.Default);
			bitmap.Render(item);
			return bitmap;
		}
	}

	private static Point GetHotSpot(FrameworkElement item, BitmapSource bitmap)
	{
		// The Tag must hold text Point.Parse accepts, such as "8,8"; a missing Tag throws.
		var hotSpot = Point.Parse(item.Tag.ToString()!);
		// Converts from element units to pixels: with Width 16 and a 48-pixel bitmap, X 8 becomes
		// 24.
		hotSpot.X *= bitmap.PixelWidth / item.Width;
		hotSpot.Y *= bitmap.PixelHeight / item.Height;
		return hotSpot;
	}

	private static System.Windows.Input.Cursor CreateCursor(BitmapSource bitmap, Point hotSpot)
	{
		try
		{
			using (var msPng = new MemoryStream())
			{
				var encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bitmap));
				encoder.Save(msPng);

				using (var ms = new MemoryStream())
				{
					var iconDir = new ICONDIR()
					{
						idType = 2,
						idCount = 1,
						idEntry = new ICONDIRENTRY()
						{
							Width = (byte)bitmap.PixelWidth,
							Height = (byte)bitmap.PixelHeight,
							HotSpotX = (byte)hotSpot.X,
							HotSpotY = (byte)hotSpot.Y,
							BytesInRes = (uint)msPng.Length,
						},
					};
					// The PNG data follows right after the 22-byte header, so its offset equals
					// the header size.
					var offset = Marshal.SizeOf(iconDir);
					iconDir.idEntry.ImageOffset = (uint)offset;

					var buffer = new byte[offset];
					IntPtr ptr = Marshal.AllocHGlobal(offset);
					Marshal.StructureToPtr(iconDir, ptr, false);
					Marshal.Copy(ptr, buffer, 0, offset);
					Marshal.FreeHGlobal(ptr);
					ms.Write(buffer, 0, offset);

					// The encoder left the position at the end, so it is rewound before the PNG
					// bytes are copied after the header.
					msPng.Seek(0, SeekOrigin.Begin);
					msPng.CopyTo(ms);

					ms.Seek(0, SeekOrigin.Begin);
					return new System.Windows.Input.Cursor(ms);
				}
			}
		}
		catch
		{
			// 失敗したら既定カーソル
			return Cursors.Arrow;
		}
	}
}
