// Stand-in for Apple's CoreGraphics: CGBitmapContext, drawing straight into the caller's own byte[]
// (rows top first, bytesPerRow apart): 8-bit gray, or RGBA 8-bit with the alpha layout asked for.
using System;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace CoreGraphics
{
	public partial class CGBitmapContext : CGContext
	{
		GCHandle pin;

		internal SKBitmap Bitmap { get; }

		/// <summary>
		/// bitsPerComponent is ignored: the pixels are always 8 bits per component.
		/// </summary>
		public CGBitmapContext (byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGImageAlphaInfo bitmapInfo)
			: this (Install (data, (int)width, (int)height, (int)bytesPerRow, colorSpace, bitmapInfo))
		{
		}

		public CGBitmapContext (byte[] data, nint width, nint height, nint bitsPerComponent, nint bytesPerRow, CGColorSpace colorSpace, CGBitmapFlags bitmapInfo)
			: this (data, width, height, bitsPerComponent, bytesPerRow, colorSpace, (CGImageAlphaInfo)((int)bitmapInfo & 0x1F))
		{
		}

		CGBitmapContext ((SKBitmap bitmap, GCHandle pin) b) : base (new SKCanvas (b.bitmap), b.bitmap.Height)
		{
			Bitmap = b.bitmap;
			pin = b.pin;
		}

		static (SKBitmap, GCHandle) Install (byte[] data, int width, int height, int bytesPerRow, CGColorSpace colorSpace, CGImageAlphaInfo alpha)
		{
			var gray = colorSpace.IsGray;
			if (bytesPerRow <= 0)
				bytesPerRow = gray ? width : width * 4;
			data ??= new byte [bytesPerRow * height];
			// The First layouts still get RGBA byte order here, where CoreGraphics puts alpha or
			// the skipped byte first.
			var alphaType = gray || alpha == CGImageAlphaInfo.None || alpha == CGImageAlphaInfo.NoneSkipLast || alpha == CGImageAlphaInfo.NoneSkipFirst ? SKAlphaType.Opaque
				: alpha == CGImageAlphaInfo.Last || alpha == CGImageAlphaInfo.First ? SKAlphaType.Unpremul : SKAlphaType.Premul;
			var pin = GCHandle.Alloc (data, GCHandleType.Pinned);
			var bitmap = new SKBitmap ();
			bitmap.InstallPixels (new SKImageInfo (width, height, gray ? SKColorType.Gray8 : SKColorType.Rgba8888, alphaType), pin.AddrOfPinnedObject (), bytesPerRow);
			return (bitmap, pin);
		}

		public IntPtr Data => Bitmap.GetPixels ();
		public nint Width => Bitmap.Width;
		public nint Height => Bitmap.Height;

		public CGImage ToImage () => new CGImage (Bitmap.Copy ());

		// The caller's array stays pinned while the context lives.
		~CGBitmapContext ()
		{
			if (pin.IsAllocated)
				pin.Free ();
		}
	}
}
