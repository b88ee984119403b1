// Stand-in for Apple's AppKit NSImage, NSImageRep and NSBitmapImageRep: pixels in a CGImage, a pixel a point.
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace AppKit
{
	public partial class NSImage
	{
		CGImage image;
		CGBitmapContext focus;
		NSGraphicsContext unfocused;

		public NSImage (CGSize aSize) { Size = aSize; }

		public NSImage (CGImage cgImage, CGSize size)
		{
			image = cgImage;
			Size = size == CGSize.Empty && cgImage != null ? new CGSize (cgImage.Width, cgImage.Height) : size;
		}

		// Relative names are bundle resources; a file that cannot be read gives an image without pixels, as on Apple's.
		public NSImage (string fileName)
		{
			Load (NSImageRep.Decode (Path.IsPathRooted (fileName) ? fileName : Path.Combine (NSBundle.MainBundle.ResourcePath ?? "", fileName)));
		}

		public NSImage (NSUrl url)
		{
			if (!Load (NSImageRep.Decode (url.Path)))
				throw new Exception ("Could not initialize an instance of the type 'AppKit.NSImage': the native 'initWithContentsOfURL:' method returned nil.");
		}

		public NSImage (NSData data)
		{
			if (data == null)
				throw new ArgumentNullException (nameof (data));
			if (!Load (CGImage.FromEncodedData (data.ToArray ())))
				throw new Exception ("Could not initialize an instance of the type 'AppKit.NSImage': the native 'initWithData:' method returned nil.");
		}

		bool Load (CGImage decoded)
		{
			image = decoded;
			if (image != null)
				Size = new CGSize (image.Width, image.Height);
			return image != null;
		}

		public CGSize Size { get; set; }

		public CGImage CGImage => image;

		/// <summary>
		/// Only a bitmap rep is taken, and it replaces the pixels without changing Size; AppKit
		/// keeps every representation added and picks among them when drawing.
		/// </summary>
		public void AddRepresentation (NSImageRep imageRep)
		{
			if (imageRep is NSBitmapImageRep bitmap)
				image = bitmap.CGImage;
		}

		public void LockFocus ()
		{
			int width = Pixels (Size.Width), height = Pixels (Size.Height);
			focus = new CGBitmapContext (null, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB (), CGImageAlphaInfo.PremultipliedLast);
			if (Size.Width > 0 && Size.Height > 0)
				focus.ScaleCTM (width / Size.Width, height / Size.Height);
			focus.DrawImage (new CGRect (CGPoint.Empty, Size), image);
			unfocused = NSGraphicsContext.CurrentContext;
			NSGraphicsContext.CurrentContext = new NSGraphicsContext (focus);
		}

		public void UnlockFocus ()
		{
			if (focus == null)
				return;
			image = focus.ToImage ();
			focus.Dispose ();
			focus = null;
			NSGraphicsContext.CurrentContext = unfocused;
		}

		static int Pixels (nfloat points) => Math.Max (1, (int)Math.Ceiling ((double)points - 0.001));

		public void Draw (CGRect rect) => Draw (rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1);

		public void Draw (CGPoint point, CGRect fromRect, NSCompositingOperation op, nfloat delta)
		{
			Draw (new CGRect (point, fromRect.IsEmpty ? Size : fromRect.Size), fromRect, op, delta);
		}

		public void DrawInRect (CGRect dstRect, CGRect srcRect, NSCompositingOperation operation, nfloat delta) => Draw (dstRect, srcRect, operation, delta);

		// An empty srcRect is the whole image; the part of it outside the image is left out, and dstRect with it.
		public void Draw (CGRect dstRect, CGRect srcRect, NSCompositingOperation op, nfloat delta)
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null || image == null || Size.Width <= 0 || Size.Height <= 0)
				return;
			var whole = new CGRect (CGPoint.Empty, Size);
			var src = srcRect.IsEmpty ? whole : srcRect;
			var part = CGRect.FromLTRB ((nfloat)Math.Max (src.GetMinX (), 0), (nfloat)Math.Max (src.GetMinY (), 0), (nfloat)Math.Min (src.GetMaxX (), Size.Width), (nfloat)Math.Min (src.GetMaxY (), Size.Height));
			if (part.IsEmpty || dstRect.IsEmpty)
				return;
			double sx = dstRect.Width / src.Width, sy = dstRect.Height / src.Height, kx = image.Width / Size.Width, ky = image.Height / Size.Height;
			var dst = SKRect.Create ((float)(dstRect.X + (part.X - src.X) * sx), (float)(dstRect.Y + (part.Y - src.Y) * sy), (float)(part.Width * sx), (float)(part.Height * sy));
			var pixels = new SKRect ((float)(part.X * kx), (float)((Size.Height - part.GetMaxY ()) * ky), (float)(part.GetMaxX () * kx), (float)((Size.Height - part.Y) * ky));
			var quality = context.InterpolationQuality;
			var sampling = quality == CGInterpolationQuality.None ? new SKSamplingOptions (SKFilterMode.Nearest)
				: quality == CGInterpolationQuality.High ? new SKSamplingOptions (SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions (SKFilterMode.Linear);
			var canvas = context.Canvas;
			canvas.Save ();
			canvas.Translate (dst.Left, dst.Bottom);
			canvas.Scale (1, -1);
			using (var pixmap = image.Bitmap.PeekPixels ())
			using (var skImage = SKImage.FromPixels (pixmap))
			using (var paint = new SKPaint { Color = SKColors.Black.WithAlpha ((byte)Math.Round (Math.Clamp ((double)delta, 0, 1) * 255)), BlendMode = Blend (op) })
				canvas.DrawImage (skImage, pixels, new SKRect (0, 0, dst.Width, dst.Height), sampling, paint);
			canvas.Restore ();
		}

		static SKBlendMode Blend (NSCompositingOperation op)
		{
			switch (op) {
			case NSCompositingOperation.Copy: return SKBlendMode.Src;
			case NSCompositingOperation.SourceAtop: return SKBlendMode.SrcATop;
			case NSCompositingOperation.DestinationOver: return SKBlendMode.DstOver;
			case NSCompositingOperation.DestinationOut: return SKBlendMode.DstOut;
			default: return SKBlendMode.SrcOver;
			}
		}
	}

	public partial class NSImageRep
	{
		public CGSize Size { get; set; }

		public static NSImageRep ImageRepFromFile (string filename)
		{
			var image = Decode (filename);
			return image == null ? null : new NSBitmapImageRep (image);
		}

		internal static CGImage Decode (string path)
		{
			try {
				return CGImage.FromEncodedData (File.ReadAllBytes (path));
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				return null;
			}
		}
	}

	public partial class NSBitmapImageRep
	{
		CGImage image;
		CGBitmapContext context;

		public NSBitmapImageRep (CGImage cgImage)
		{
			image = cgImage;
			Size = new CGSize (cgImage.Width, cgImage.Height);
		}

		// Always 8-bit RGBA, premultiplied.
		public NSBitmapImageRep (IntPtr planes, nint width, nint height, nint bps, nint spp, bool alpha, bool isPlanar, string colorSpaceName, nint rBytes, nint pBits)
		{
			// The planes buffer is not used either: pixels live in newly allocated blank memory,
			// where AppKit works in the caller's buffer when one is given.
			context = new CGBitmapContext (null, width, height, 8, width * 4, CGColorSpace.CreateDeviceRGB (), CGImageAlphaInfo.PremultipliedLast);
			Size = new CGSize (width, height);
		}

		SKBitmap Bitmap => context?.Bitmap ?? image.Bitmap;

		public nint PixelsWide => Bitmap.Width;
		public nint PixelsHigh => Bitmap.Height;
		public CGImage CGImage => context?.ToImage () ?? image;

		// Row 0 is the top row.
		public NSColor ColorAt (nint x, nint y)
		{
			var c = Bitmap.GetPixel ((int)x, (int)y);
			return NSColor.FromRgba (c.Red / 255f, c.Green / 255f, c.Blue / 255f, c.Alpha / 255f);
		}

		internal CGBitmapContext Focus ()
		{
			if (context == null) {
				context = new CGBitmapContext (null, image.Width, image.Height, 8, image.Width * 4, CGColorSpace.CreateDeviceRGB (), CGImageAlphaInfo.PremultipliedLast);
				context.DrawImage (new CGRect (0, 0, image.Width, image.Height), image);
				image = null;
			}
			return context;
		}
	}
}
