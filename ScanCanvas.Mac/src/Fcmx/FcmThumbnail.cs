/*
 * Renders a layer's visible free-form outlines into a one-bit-per-pixel BMP byte array sized for
 * the canvas mat type. CreateBitmap drives the work: it looks up the canvas, sheet and offset
 * tables for the manager's current type and collects scaled NSBezierPaths by walking the layer's
 * object tree. It then shifts the paths by the margin, strokes them black on white into an 8-bit
 * grayscale bitmap, rotates that bitmap for one type, and packs the pixels into a BMP file built
 * byte by byte. The collected paths are transformed in place at several steps, so the order of
 * those transforms matters.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CoreGraphics;
using System.Drawing;

namespace ScanCanvas.Fcmx
{
	/// <summary>
	/// Holds one manager and layer; every CreateBitmap call reads the manager's current canvas type
	/// again.
	/// </summary>
	public class FcmThumbnail
	{
		private IManager manager;
		private ILayer layer;

		public FcmThumbnail(IManager manager, ILayer layer)
		{
			this.manager = manager;
			this.layer = layer;
		}

		public byte[] CreateBitmap()
		{
			// All three lookups are keyed by the same type; a type missing from the tables gets
			// zero sizes and zero offsets.
			var canvasSize = GetCanvasSize(manager.CanvasManager.Type);
			var offsets = GetOffset(manager.CanvasManager.Type);
			var offsetX = offsets[0];
			var offsetY = offsets[1];
			var sheetSize = GetSheetSize(manager.CanvasManager.Type);
			var sheetW = (double)sheetSize.Width;
			var sheetH = (double)sheetSize.Height;
			var nLineTickness1 = (int)1;
			var scale = 1d;
			// These three types shrink the fitted drawing to 95% of the canvas.
			if (manager.CanvasManager.Type == CanvasMatType.CuttingIntelligentSheet
				|| manager.CanvasManager.Type == CanvasMatType.Teaching
				|| manager.CanvasManager.Type == CanvasMatType.TeachingSheet)
			{
				scale = 0.95;
			}
			// Fits the sheet into the canvas while keeping its aspect ratio. Example for
			// Intelligent: canvas 84 x 88 and sheet 29667 x 29880 give min(84/29667, 88/29880),
			// which is 84/29667.
			var scaleRetio = Math.Min((double)canvasSize.Width / sheetW, (double)canvasSize.Height / sheetH) * scale;
			var pathList = new List<NSBezierPath>();

			// Fills pathList with scaled paths of the layer's outlines; they are not yet shifted
			// by the margin here.
			RenderDrawingGroupToDrawingContext(pathList, nLineTickness1, scaleRetio);
			var transform = new NSAffineTransform();
			// TeachingSheet uses a fixed vertical shift of 38 instead of its table offset of 14.
			if (manager.CanvasManager.Type == CanvasMatType.TeachingSheet)
			{
				transform.Translate(offsetX, 38);
			}
			else
			{
				transform.Translate(offsetX, offsetY);
			}
			pathList.ForEach(path => {
				path.TransformUsingAffineTransform(transform);
			});
			// The offsets form a margin on both sides. Example for Intelligent: canvas 84 x 88
			// with offsets 1 and 2 gives an 86 x 92 image.
			var imageSize = new CGSize((float)(canvasSize.Width + offsetX * 2), (float)(canvasSize.Height + offsetY * 2));
			var bitmapImage = CreateBitmapImageRep(imageSize, pathList);
			// TeachingSheet is drawn with swapped dimensions, 132 x 112, and the quarter turn
			// makes the result 112 x 132.
			if (manager.CanvasManager.Type == CanvasMatType.TeachingSheet)
			{
				bitmapImage = RotateImage(bitmapImage);
			}
			// Packs the grayscale pixels into a 1-bpp BMP and returns it as a managed array.
			return Create1BppImageData(bitmapImage).ToArray();
		}

		/// <summary>
		/// Draws the source into a new grayscale rep with width and height swapped. Translating by
		/// -W and then rotating 270 degrees maps a source point (x, y) to (y, W - x), where W is
		/// the source pixel width, so the image turns a quarter turn clockwise and fits exactly
		/// inside the new bounds.
		/// </summary>
		private NSBitmapImageRep RotateImage(NSBitmapImageRep bmp)
		{
			var image = new NSBitmapImageRep(
				IntPtr.Zero,
				bmp.PixelsHigh,
				bmp.PixelsWide,
				8,
				1,
				false,
				false,
				(string)NSColorSpace.CalibratedWhite,
				0,
				0,
				0
			);
			var imageSize = new CGSize((float)bmp.PixelsHigh, (float)bmp.PixelsWide);
			image.Size = imageSize;

			// Saving and restoring the global state around the context switch puts the caller's
			// current graphics context back afterwards.
			NSGraphicsContext.GlobalSaveGraphicsState();
			NSGraphicsContext.CurrentContext = NSGraphicsContext.FromBitmap(image);
			NSGraphicsContext.CurrentContext.ShouldAntialias = false;
			var transform1 = new NSAffineTransform();
			transform1.RotateByDegrees(270);
			transform1.Concat();
			var transform2 = new NSAffineTransform();
			transform2.Translate(-imageSize.Height, 0);
			transform2.Concat();
			NSColor.Black.SetStroke();
			bmp.Draw();
			NSGraphicsContext.GlobalRestoreGraphicsState();
			return image;
		}

		/// <summary>
		/// Strokes every path black on a white background into an 8-bit single-channel grayscale
		/// rep. Antialiasing is off, so pixels stay near pure black or white for the threshold in
		/// Create1BppImageData.
		/// </summary>
		private NSBitmapImageRep CreateBitmapImageRep(CGSize imageSize, List<NSBezierPath> pathList)
		{
			var image = new NSBitmapImageRep(
				IntPtr.Zero,
				(nint)imageSize.Width,
				(nint)imageSize.Height,
				8,
				1,
				false,
				false,
				(string)NSColorSpace.CalibratedWhite,
				0,
				0,
				0
			);
			image.Size = imageSize;

			NSGraphicsContext.GlobalSaveGraphicsState();

			NSGraphicsContext.CurrentContext = NSGraphicsContext.FromBitmap(image);
			NSGraphicsContext.CurrentContext.ShouldAntialias = false;
			NSColor.White.SetFill();
			NSGraphics.RectFill(
				new CGRect(new CGPoint(0, 0), imageSize)
			);
			NSColor.Black.SetStroke();
			// Mirrors each path vertically within the image height; this changes the path objects
			// in pathList in place, on top of the earlier scale and shift.
			var transform = new NSAffineTransform();
			transform.Scale(1, -1);
			transform.Translate(0, -imageSize.Height);
			foreach (NSBezierPath path in pathList)
			{
				path.TransformUsingAffineTransform(transform);
				path.Stroke();
			}
			NSGraphicsContext.GlobalRestoreGraphicsState();
			return image;
		}

		/// <summary>
		/// Walks the layer's top-level items; each visible free-form outline adds one path to
		/// pathList.
		/// </summary>
		private void RenderDrawingGroupToDrawingContext(List<NSBezierPath> pathList, double nLineTickness, double scale)
		{
			foreach (var item in this.layer.Items.Items)
			{
				RenderDrawingGroupToDrawingContext(pathList, nLineTickness, scale, item);
			}
		}

		/// <summary>
		/// An invisible object is skipped together with any children. Groups recurse into their
		/// items, and an object that is not free-form, or whose figure is an image, adds nothing.
		/// </summary>
		private void RenderDrawingGroupToDrawingContext(List<NSBezierPath> pathList, double nLineTickness, double scale, IScanCanvasObject obj)
		{
			if (!obj.Visible)
			{
				return;
			}
			var group = obj.AsGroup();
			if (group != null)
			{
				foreach (var item in group.Items.Items)
				{
					RenderDrawingGroupToDrawingContext(pathList, nLineTickness, scale, item);
				}
				return;
			}
			var freeForm = obj.AsFreeForm();

			if (freeForm == null)
			{
				return;
			}
			if (freeForm.Figure.IsImage)
			{
				return;
			}
			// Builds a new path from the shape's elements, so the scaling below changes only that
			// new path.
			var path = new NSBezierPath();
			path.Append(((freeForm.Figure as ScanCanvas.SCUIElements.SCUIElement).NativeShape as ScanCanvas.SCUIElements.Shape).BezierPath);
			path.LineWidth = (nfloat)nLineTickness;
			var transform = new NSAffineTransform();
			transform.Scale((nfloat)scale);
			path.TransformUsingAffineTransform(transform);

			// Any line type other than solid is drawn with a 1-on, 1-off dash.
			if (freeForm.LineProp.Line != ScanCanvas.Figure.LineProperty.LineType.LINE_SOLID)
			{
				var pattern = new nfloat[] { 1, 1 };
				path.SetLineDash(pattern, 0);
			}
			pathList.Add(path);
		}

		/// <summary>
		/// Maps a gray byte to the range 0..1; against the 0.9 threshold below, bytes of 230 and
		/// above count as white, since 0.9 * 255 = 229.5.
		/// </summary>
		static float GetBrightness(byte color)
		{
			return (float)color / byte.MaxValue;
		}

		/// <summary>
		/// Converts the rep's 8-bit gray pixels into 1-bpp rows: a pixel with brightness of at
		/// least 0.9 sets a 1 bit, and any other pixel leaves it 0. Bits fill each byte from the
		/// most significant end, so x = 10 sets bit 5 of the row's second byte.
		/// </summary>
		static NSData Create1BppImageData(NSBitmapImageRep image)
		{
			var imageSize = image.Size;
			var imageHeight = image.PixelsHigh;
			var imageWidth = image.PixelsWide;

			var imageRep = image.RepresentationUsingTypeProperties(NSBitmapImageFileType.Bmp);
			var imageData = image.BitmapData;
			var imageRowSize = image.BytesPerRow;

			var imageBytes = new List<byte>();
			// BMP rows must be a multiple of 4 bytes. Example: a width of 86 needs ceil(86/8) = 11
			// bytes, and 11 % 4 = 3, so one padding byte makes 12.
			var paddingSize = (4 - (int)Math.Ceiling(imageSize.Width / 8) % 4) % 4;
			var paddingBytes = new byte[paddingSize];
			for (var y = 0; y < imageHeight; y++)
			{
				// Reads only the first imageWidth bytes of each row, because BytesPerRow can be
				// larger than the pixel width.
				var pixelBytes = ReadBytesFromIntPtr(imageData + (int)(y * imageRowSize), (int)imageWidth);
				var data = (byte)0000_0000;
				var dataList = new List<byte>();
				for (var x = 0; x < imageWidth; x++)
				{
					if (GetBrightness(pixelBytes[x]) >= 0.9f)
					{
						data |= (byte)(1 << (7 - (x % 8)));
					}
					// A partial last byte is flushed at the row end with its unused low bits left
					// 0.
					if (x % 8 == 7 || x == imageWidth - 1)
					{
						dataList.Add(data);
						data = (byte)0000_0000;
					}
				}
				if (paddingSize > 0)
				{
					dataList.AddRange(paddingBytes);
				}
				// Inserting each new row at the front leaves the rows in bottom-up order, which a
				// BMP with a positive height expects.
				imageBytes.InsertRange(0, dataList);
			}

			return CreateBitmapData(imageSize, imageBytes);
		}

		/// <summary>
		/// Writes a BMP file header, a 40-byte info header and a two-entry color table, then the
		/// row data. The two zero placeholders are patched once their values are known. The data
		/// offset is written after the table, at 14 + 40 + 8 = 62 bytes, and the file size is
		/// written after the rows are appended.
		/// </summary>
		static NSData CreateBitmapData(CGSize imageSize, List<byte> byteList)
		{
			var data = new NSMutableData();

			AppendData(data, new byte[] { (byte)'B', (byte)'M' }); //  +00: File signature
			AppendData0(data, 4); //  +02: File size
			AppendData0(data, 2); //  +06: Reserved area
			AppendData0(data, 2); //  +08: Reserved area
			AppendData0(data, 4); //  +0a: Image data offset
			AppendData(data, new byte[] { 0x28, 0x00, 0x00, 0x00 }); //  +0e: Bitmap header size (BITMAPINFOHEADER)

			AppendData(data, BitConverter.GetBytes((uint)imageSize.Width)); //  +12: Width of the image [pixels]
			AppendData(data, BitConverter.GetBytes((uint)imageSize.Height)); //  +16: Height of the image [pixels]
			AppendData(data, new byte[] { 0x01, 0x00 }); //  +1a: Number of color planes = 1
			AppendData(data, new byte[] { 0x01, 0x00 }); //  +1c: Bits per pixel = 1

			AppendData(data, new byte[4]); //  +1e: Compression = BI_RGB
			AppendData(data, new byte[4]); //  +22: Image data size (0 in BI_RGB)

			AppendData(data, new byte[] { 0xc4, 0x0e, 0x00, 0x00 }); //  +26: Resolution (horizontal)
			AppendData(data, new byte[] { 0xc4, 0x0e, 0x00, 0x00 }); //  +2A: Resolution (vertical)

			AppendData(data, new byte[] { 0x02, 0x00, 0x00, 0x00 }); //  +2e: Number of color indexes in the table
			AppendData(data, new byte[] { 0x02, 0x00, 0x00, 0x00 }); //  +32: Number of important index (0: all important)

			AppendData(data, new byte[] { 0x00, 0x00, 0x00, 0xff }); //  +36: Table[0]=black
			AppendData(data, new byte[] { 0xff, 0xff, 0xff, 0xff }); //  +3A: Table[1]=white

			ReplaceData(data, BitConverter.GetBytes((uint)data.Length), 10); // Image data offset

			AppendData(data, byteList.ToArray()); // Image data

			ReplaceData(data, BitConverter.GetBytes((uint)data.Length), 2); // File size

			return data;
		}

		/// <summary>
		/// AppendBytes takes a native pointer, so the managed array is copied into temporary
		/// unmanaged memory, which is freed right after.
		/// </summary>
		static void AppendData(NSMutableData data, byte[] bytes)
		{
			var mem = Marshal.AllocHGlobal(bytes.Length);
			Marshal.Copy(bytes, 0, mem, bytes.Length);
			data.AppendBytes(mem, (nuint)bytes.Length);
			Marshal.FreeHGlobal(mem);
		}

		static void AppendData0(NSMutableData data, int size)
		{
			var bytes = new byte[size];
			AppendData(data, bytes);
		}

		/// <summary>
		/// Overwrites bytes.Length bytes at startIndex, using the same temporary buffer approach as
		/// AppendData.
		/// </summary>
		static void ReplaceData(NSMutableData data, byte[] bytes, int startIndex)
		{
			var mem = Marshal.AllocHGlobal(bytes.Length);
			Marshal.Copy(bytes, 0, mem, bytes.Length);
			data.ReplaceBytes(new NSRange(startIndex, bytes.Length), mem);
			Marshal.FreeHGlobal(mem);
		}

		static byte[] ReadBytesFromIntPtr(IntPtr ptr, int length)
		{
			var bytes = new byte[length];
			Marshal.Copy(ptr, bytes, 0, length);
			return bytes;
		}

		/// <summary>
		/// Derives the canvas from the block count. Example for a 3 x 4 block: width 34*3 - 18 = 84
		/// and height 38*4 - 26 = 126, and TeachingSheet swaps these to 126 x 84.
		/// </summary>
		static Size GetCanvasSize(CanvasMatType canvasMatType)
		{
			var size = GetBlockSize(canvasMatType);
			var width = 34 * size.Width - 18; // X : 34xN - 18
			var height = 38 * size.Height - 26; // Y : 38xN - 26
			return new Size
			{
				Width = canvasMatType == CanvasMatType.TeachingSheet ? height : width,
				Height = canvasMatType == CanvasMatType.TeachingSheet ? width : height
			};
		}

		static Size GetBlockSize(CanvasMatType canvasMatType)
		{
			switch (canvasMatType)
			{
				case CanvasMatType.Intelligent:
					return new Size(width: 3, height: 3);
				case CanvasMatType.CuttingIntelligentSheet:
				case CanvasMatType.Teaching:
				case CanvasMatType.TeachingSheet:
					return new Size(width: 3, height: 4);
				case CanvasMatType.TappingIntelligent:
				case CanvasMatType.GrooveIntelligent_Left_Left:
				case CanvasMatType.GrooveIntelligent_Right_Right:
				case CanvasMatType.GrooveIntelligent_Both:
				case CanvasMatType.GrooveIntelligent_Left_Right:
				case CanvasMatType.GrooveIntelligent_Right_Left:
					return new Size(width: 3, height: 3);
				case CanvasMatType.TappingTeaching:
				case CanvasMatType.TappingSheet:
				case CanvasMatType.GrooveTeachingSheet:
				case CanvasMatType.GrooveTeachingSheet_CBY:
					return new Size(width: 3, height: 4);
			}
			return new Size(width: 0, height: 0);
		}

		/// <summary>
		/// Returns the {x, y} margin; types with a wide sheet get the two values swapped, and
		/// unlisted types get {0, 0}.
		/// </summary>
		static int[] GetOffset(CanvasMatType canvasMatType)
		{
			switch (canvasMatType)
			{
				case CanvasMatType.Intelligent:
					return new int[2] { 1, 2 };
				case CanvasMatType.CuttingIntelligentSheet:
				case CanvasMatType.Teaching:
					return new int[2] { 14, 3 };
				case CanvasMatType.TeachingSheet:
					return new int[2] { 3, 14 };
				case CanvasMatType.TappingIntelligent:
				case CanvasMatType.GrooveIntelligent_Left_Left:
				case CanvasMatType.GrooveIntelligent_Right_Right:
				case CanvasMatType.GrooveIntelligent_Both:
				case CanvasMatType.GrooveIntelligent_Left_Right:
				case CanvasMatType.GrooveIntelligent_Right_Left:
					return new int[2] { 1, 2 };
				case CanvasMatType.TappingTeaching:
				case CanvasMatType.GrooveTeachingSheet:
					return new int[2] { 14, 3 };
				case CanvasMatType.TappingSheet:
				case CanvasMatType.GrooveTeachingSheet_CBY:
					return new int[2] { 3, 14 };
			}
			return new int[2];
		}

		/// <summary>
		/// The types that get {3, 14} offsets are also the ones whose width and height are swapped
		/// here.
		/// </summary>
		static Size GetSheetSize(CanvasMatType canvasMatType)
		{
			switch (canvasMatType)
			{
				case CanvasMatType.Intelligent:
					return new Size(29667, 29880);
				case CanvasMatType.CuttingIntelligentSheet:
				case CanvasMatType.Teaching:
					return new Size(29667, 60360);
				case CanvasMatType.TeachingSheet:
					return new Size(60360, 29667);
				case CanvasMatType.TappingIntelligent:
				case CanvasMatType.GrooveIntelligent_Left_Left:
				case CanvasMatType.GrooveIntelligent_Right_Right:
				case CanvasMatType.GrooveIntelligent_Both:
				case CanvasMatType.GrooveIntelligent_Left_Right:
				case CanvasMatType.GrooveIntelligent_Right_Left:
					return new Size(29667, 29880);
				case CanvasMatType.TappingTeaching:
				case CanvasMatType.GrooveTeachingSheet:
					return new Size(29667, 60360);
				case CanvasMatType.TappingSheet:
				case CanvasMatType.GrooveTeachingSheet_CBY:
					return new Size(60360, 29667);
			}
			return new Size(0, 0);
		}

	}
}
