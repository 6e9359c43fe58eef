/*
 * Converts images between BitmapImage, PNG bytes and Base64 strings, and renders a
 * FrameworkElement to a 96-DPI bitmap. Visual conversions go through CreateImage and then PNG
 * encoding; Base64 input is decoded to bytes before it is loaded.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TORMENEX.Utils;

public static class ImageUtil
{
    /// <summary>
    /// バイト配列 -> BitmapImage
    /// </summary>
    /// <param name="byteDate"></param>
    /// <returns></returns>
    public static BitmapImage ByteArrayToBitmapImage(byte[] byteDate)
	{
		var bitmapImage = new BitmapImage();

		using (MemoryStream memoryStream = new MemoryStream(byteDate))
		{
			memoryStream.Seek(0, SeekOrigin.Begin);
			bitmapImage.BeginInit();
			// OnLoad decodes the whole image during EndInit, so the bitmap stays usable after the
			// using block disposes the stream.
			bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
			bitmapImage.StreamSource = memoryStream;
			bitmapImage.EndInit();
			// Freezing makes the bitmap read-only and usable from threads other than the one that
			// created it.
			bitmapImage.Freeze();
		}

		return bitmapImage;
	}
	/// <summary>
	/// Base64 -> BitmapImage
	/// </summary>
	/// <param name="base64"></param>
	/// <returns></returns>
	public static BitmapImage Base64ToBitmapImage(string base64)
	{
		// Maps URL-safe Base64 characters to the standard ones and strips a PNG data-URL prefix.
		// For example "ab-_" becomes "ab+/". The prefix contains neither '-' nor '_', so the order
		// of the replacements does not matter.
		base64 = base64
					.Replace('-', '+')
					.Replace('_', '/')
					.Replace("data:image/png;base64,", string.Empty);
		var bytes = Convert.FromBase64String(base64);
		return ByteArrayToBitmapImage(bytes);
	}

	/// <summary>
	/// BitmapSource -> バイト配列
	/// </summary>
	/// <param name="bitmap"></param>
	/// <returns></returns>
	public static byte[] BitmapSourceToByteArray(BitmapSource bitmap)
	{
		// The output is always PNG, whatever format the source image came from.
		PngBitmapEncoder encoder = new PngBitmapEncoder();
		encoder.Frames.Add(BitmapFrame.Create(bitmap));

		using (MemoryStream stream = new MemoryStream())
		{
			encoder.Save(stream);
			return stream.ToArray();
		}
	}
	/// <summary>
	/// BitmapSource -> Base64
	/// </summary>
	/// <param name="bitmap"></param>
	/// <returns></returns>
	public static string BitmapSourceToBase64(BitmapSource bitmap)
	{
		return Convert.ToBase64String(BitmapSourceToByteArray(bitmap));
	}

	/// <summary>
	/// AddInIconFactory.BaseIconのVisual -> Base64
	/// </summary>
	/// <param name="visual"></param>
	/// <returns></returns>
	public static string VisualToBase64(FrameworkElement visual)
	{
		return BitmapSourceToBase64(CreateImage(visual));
	}


	/// <summary>
	/// AddInIconFactory.BaseIconのVisual -> バイト配列
	/// </summary>
	/// <param name="visual"></param>
	/// <returns></returns>
	public static byte[] VisualToByteArray(FrameworkElement visual)
	{
		return BitmapSourceToByteArray(CreateImage(visual));
	}

	private static BitmapSource CreateImage(FrameworkElement item)
	{
		// Measuring with unbounded space and then arranging at the desired size lays out an
		// element that is not in any window.
		item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
		item.Arrange(new Rect(item.DesiredSize));

		// At 96 DPI one device-independent unit equals one pixel, and the casts truncate. An
		// element 40.7 wide gives a bitmap 40 pixels wide.
		RenderTargetBitmap bitmap = new((int)item.ActualWidth, (int)item.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Default);
		bitmap.Render(item);
		return bitmap;
	}
}
