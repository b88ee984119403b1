// Stand-in for Apple's ImageIO: CGImageDestination encodes one image into an NSMutableData as png
// or jpeg (SkiaSharp), gif, tiff or bmp (ImageSharp), or ico (a PNG inside an ICO container).
using System;
using System.IO;
using CoreGraphics;
using Foundation;
using MobileCoreServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.PixelFormats;
using SkiaSharp;

namespace ImageIO
{
	public partial class CGImageDestinationOptions
	{
	}

	public partial class CGImageDestination
	{
		readonly NSMutableData data;
		readonly string type;
		CGImage image;

		CGImageDestination (NSMutableData data, string type)
		{
			this.data = data;
			this.type = type;
		}

		// Null for a type this stand-in cannot write (jpeg-2000), as Apple's is for an unknown one.
		public static CGImageDestination Create (NSMutableData data, string typeIdentifier, int imageCount)
		{
			return Array.IndexOf (new [] { UTType.PNG, UTType.JPEG, UTType.GIF, UTType.TIFF, UTType.ICO, UTType.BMP }, typeIdentifier) < 0 ? null : new CGImageDestination (data, typeIdentifier);
		}

		public void AddImage (CGImage image, CGImageDestinationOptions options) => this.image = image;

		public bool Close ()
		{
			if (image == null)
				return false;
			data.AppendBytes (Encode (image, type));
			return true;
		}

		static byte[] Encode (CGImage image, string type)
		{
			if (type == UTType.PNG || type == UTType.JPEG || type == UTType.ICO) {
				var format = type == UTType.JPEG ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png;
				using (var encoded = image.Bitmap.Encode (format, 90)) {
					var bytes = encoded.ToArray ();
					return type == UTType.ICO ? Ico (bytes, (int)image.Width, (int)image.Height) : bytes;
				}
			}
			IImageEncoder encoder = type == UTType.GIF ? new GifEncoder ()
				: type == UTType.TIFF ? new TiffEncoder ()
				: new BmpEncoder { BitsPerPixel = BmpBitsPerPixel.Pixel32, SupportTransparency = true };
			using (var picture = Image.LoadPixelData<Rgba32> (image.ToRgba (), (int)image.Width, (int)image.Height))
			using (var stream = new MemoryStream ()) {
				picture.Save (stream, encoder);
				return stream.ToArray ();
			}
		}

		// One-entry ICO directory around a PNG payload (a size of 256 or more is written as 0).
		static byte[] Ico (byte[] png, int width, int height)
		{
			using (var stream = new MemoryStream ())
			using (var w = new BinaryWriter (stream)) {
				w.Write ((ushort)0);
				w.Write ((ushort)1);
				w.Write ((ushort)1);
				w.Write ((byte)(width >= 256 ? 0 : width));
				w.Write ((byte)(height >= 256 ? 0 : height));
				w.Write ((byte)0);
				w.Write ((byte)0);
				w.Write ((ushort)1);
				w.Write ((ushort)32);
				w.Write (png.Length);
				w.Write (22);
				w.Write (png);
				return stream.ToArray ();
			}
		}
	}
}
