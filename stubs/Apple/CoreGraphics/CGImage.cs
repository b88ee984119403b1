// Stand-in for Apple's CoreGraphics: CGImage, immutable pixels held in a SkiaSharp bitmap
// (RGBA 8-bit premultiplied, or 8-bit gray), row 0 at the top.
using System;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace CoreGraphics
{
	public partial class CGImage : IDisposable
	{
		internal SKBitmap Bitmap { get; }

		internal CGImage (SKBitmap bitmap)
		{
			Bitmap = bitmap;
			bitmap.SetImmutable ();
		}

		public nint Width => Bitmap.Width;
		public nint Height => Bitmap.Height;
		public nint BitsPerComponent => 8;
		public nint BytesPerRow => Bitmap.RowBytes;
		public CGColorSpace ColorSpace => IsGray ? CGColorSpace.CreateDeviceGray () : CGColorSpace.CreateDeviceRGB ();
		public CGBitmapFlags BitmapInfo => IsGray ? CGBitmapFlags.None : Bitmap.AlphaType == SKAlphaType.Unpremul ? CGBitmapFlags.Last : CGBitmapFlags.PremultipliedLast;

		internal bool IsGray => Bitmap.ColorType == SKColorType.Gray8;

		public CGImage Clone () => new CGImage (Bitmap);

		// Rect in pixels, origin at the top left; null when it misses the image.
		public CGImage WithImageInRect (CGRect rect)
		{
			var r = SKRectI.Intersect (SKRectI.Ceiling (CGContext.Rect (rect), true), new SKRectI (0, 0, Bitmap.Width, Bitmap.Height));
			var part = new SKBitmap ();
			if (r.IsEmpty || !Bitmap.ExtractSubset (part, r))
				return null;
			return new CGImage (part.Copy ());
		}

		// Others may still hold this image, as they would hold a reference on Apple's.
		public void Dispose () { }

		// Straight RGBA bytes, top row first.
		internal byte[] ToRgba ()
		{
			var info = new SKImageInfo (Bitmap.Width, Bitmap.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
			var bytes = new byte [info.BytesSize];
			var h = GCHandle.Alloc (bytes, GCHandleType.Pinned);
			try {
				Bitmap.PeekPixels ().ReadPixels (info, h.AddrOfPinnedObject (), info.RowBytes);
			} finally {
				h.Free ();
			}
			return bytes;
		}

		internal static CGImage FromRgba (byte[] rgba, int width, int height)
		{
			var bitmap = new SKBitmap (new SKImageInfo (width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
			var h = GCHandle.Alloc (rgba, GCHandleType.Pinned);
			try {
				new SKPixmap (new SKImageInfo (width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul), h.AddrOfPinnedObject ()).ReadPixels (bitmap.PeekPixels ());
			} finally {
				h.Free ();
			}
			return new CGImage (bitmap);
		}

		// Decodes png, jpeg, gif, bmp, ico, webp with SkiaSharp, the rest (tiff) with ImageSharp; null if neither reads it.
		internal static CGImage FromEncodedData (byte[] data)
		{
			using (var codec = SKCodec.Create (new MemoryStream (data)))
			using (var decoded = codec == null ? null : SKBitmap.Decode (codec)) {
				if (decoded != null) {
					var bitmap = new SKBitmap (new SKImageInfo (decoded.Width, decoded.Height, SKColorType.Rgba8888, SKAlphaType.Premul));
					decoded.PeekPixels ().ReadPixels (bitmap.PeekPixels ());
					return new CGImage (bitmap);
				}
			}
			try {
				using (var image = Image.Load<Rgba32> (data)) {
					var rgba = new byte [image.Width * image.Height * 4];
					image.CopyPixelDataTo (rgba);
					return FromRgba (rgba, image.Width, image.Height);
				}
			} catch (Exception) {
				return null;
			}
		}
	}
}
