/*
 * Wraps a decoded NSImage as a canvas shape and can export it as a scaled PNG. The constructor is
 * private, so code outside this class creates instances through FromBase64. FromBase64 looks the
 * image up in ImageCacheManager by a key obtained from the string and decodes it only on a miss,
 * so shapes built from the same data share one NSImage. ImageResizer fits the image inside a
 * requested box and re-encodes it as PNG.
 */
using System;
using ScanCanvas.Structures;
using ScanCanvas.Geometry;
using MathNet.Numerics.LinearAlgebra;
using Foundation;
using AppKit;
using ImageIO;
using MobileCoreServices;
using CoreGraphics;

namespace ScanCanvas.SCUIElements
{
	// Caching decoded image
	public class ImageShape : IShape
	{
		public NSImage	Image				{ get; internal set; }
		NSBezierPath	imagePath;

		public NSBezierPath ImagePath 
		{
			get
			{
				return imagePath;
			}
			set
			{				
				imagePath = value;
			}
		}
				
		public CGSize	ImageSize			{ get { return Image.Size; } }
		public CGRect	ImageRect			{ get { return ImageSize.ToCGRect(); } }

		public Rect	Bounds
		{
			get
			{
				// Returns an empty rectangle when no path has been assigned yet.
				return ImagePath != null ? ImagePath.Bounds.ToRect() : new Rect(0, 0, 0, 0);
			}
		}

		public static ImageShape FromBase64(string base64Image)
		{
            var key = ImageCacheManager.GetImage (base64Image);
            var image = ImageCacheManager.GetImageObject(key) as NSImage;
            if (image == null) {
                // Only the first bitmap representation is used. The image size is set in pixels,
                // so one point maps to one pixel.
                var bits = NSBitmapImageRep.ImageRepsWithData (NSData.FromArray (Convert.FromBase64String (base64Image)))[0];
                image = new NSImage (new CGSize ((float)bits.PixelsWide, (float)bits.PixelsHigh));
                image.AddRepresentation (bits);
                ImageCacheManager.SetImageObject (key, image);
            }
			return new ImageShape(image);						
		}

		public long StrokeThickness { get; set; } = 1;
		public double StrokeMiterLimit { get; set; } = 1;
		public long StrokeColor { get; set; } = 0xFFFFFFFF;
		public long FillColor { get; set; } = 0xFFFFFFFF;
		public bool Visible { get; set; } = true;
		public Matrix<double> AffineTransform { get; set; } = Matrix.Create(1.0, 0, 0, 1.0, 0, 0);
		public DoublePoint Origin = new DoublePoint(0, 0);

		ImageShape(NSImage image)
		{
			Image = image;
		}

		public bool ContainsPoint(DoublePoint point)
		{
			return imagePath.Contains(point);
		}

		public void DrawOrigin()
		{
			// The combined transform is concatenated onto the current drawing transform and is not
			// restored here. The image is then drawn at its own size.
			var imageTran = new MatrixGroup();
			imageTran.Add(AffineTransform);
			imageTran.Add(Matrix.Translate(Origin.X, Origin.Y));

			imageTran.Value.ToAffineTransform().Concat();
			Image.Draw(Image.Size.ToCGRect());
		}

		public NSData GetResizeData(int width, int height)
		{
			return ImageResizer.Resize (Image, width, height);
		}
	}

	class ImageResizer
	{
		internal static NSData Resize(NSImage image, int width, int height)
		{
			CGSize newSize = GetNewImageSize(image, width, height);
			return Resize(image.CGImage, newSize);
		}

		static CGSize GetNewImageSize(NSImage image, int width, int height)
		{			
			nfloat srcWidth = image.Size.Width;
			nfloat srcHeight = image.Size.Height;
			// This is a uniform scale that fits the box. A 400x200 image into 100x100 gives
			// min(0.25, 0.5)=0.25 and a 100x50 result, and floor keeps the result within the box.
			var ratio = Math.Min ((double)width / srcWidth, (double)height / srcHeight);
			return new CGSize (Math.Floor ((double)srcWidth * ratio), Math.Floor ((double)srcHeight * ratio));
		}

		static NSData ConvertImageToPng(CGImage image)
		{
			NSMutableData dat = new NSMutableData ();
			CGImageDestination dest = CGImageDestination.Create (dat, UTType.PNG, 1);
			dest.AddImage (image);
			dest.Close ();
			return dat;
		}

		static NSData Resize(CGImage source, CGSize newSize)
		{
			// A zero data pointer and zero row bytes let Core Graphics allocate the buffer and
			// compute its stride. Premultiplied RGBA keeps alpha in the PNG.
			nint bitsPerComponent = 8;
			nint bytesPerPixel = 0;
			CGColorSpace space = CGColorSpace.CreateDeviceRGB ();
			CGImageAlphaInfo alphaInfoBitmap = CGImageAlphaInfo.PremultipliedLast;
			using (CGBitmapContext context = new CGBitmapContext (IntPtr.Zero, (nint)newSize.Width,
				(nint)newSize.Height, bitsPerComponent, bytesPerPixel, space, alphaInfoBitmap)) {
				CGRect rect = new CGRect (new CGPoint (0, 0), newSize);
				context.DrawImage (rect, source);				
				return ConvertImageToPng(context.ToImage());
			}
		}
	}
}
