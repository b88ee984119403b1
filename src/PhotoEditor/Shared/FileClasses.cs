/*
 * Converts images between Core Graphics and AppKit objects and a two-dimensional Bgra8 pixel array
 * indexed [x, y], and adds point geometry and an edge-feathering effect. The buffer-reading paths
 * draw an image into an 8-bit RGBA bitmap context from CreateRgbaBitmapContext and then read the
 * byte array that this method hands back by ref, so that array stays live for as long as the
 * context is drawn into. GetImage goes the other way and paints each array entry as a one-pixel
 * rectangle. Feather and getBorderRow fade pixels by their distance from the image centre.
 */
using System;
using AppKit;
using System.Runtime.InteropServices;

using CoreGraphics;
using SolneVo.Imaging.Utils;

namespace PhotoEditor.Shared
{
	public static class CGBitmapContextExtensions{
		public static Bgra8[,] ToBGRA8 (CGBitmapContext bitmapContext){
			// Returns null only when both dimensions are non-positive.
			if (bitmapContext.Width <= 0 && bitmapContext.Height <= 0)
				return null;
			
			IntPtr rawData = bitmapContext.Data;

			// Rows are read as tightly packed runs of Width * 4 bytes, and the first byte of each
			// pixel goes to R.
			int length = (int)(bitmapContext.Width * bitmapContext.Height * 4);
			byte[] data = (byte[])Array.CreateInstance(typeof(byte), length);

			// copy the data out
			Marshal.Copy(rawData, data, 0, length);

			//  read out the data
			Bgra8[,] myImageData = (Bgra8[,])Array.CreateInstance(typeof(Bgra8),
				(long)bitmapContext.Width, (long)bitmapContext.Height);

			// read out the data
			int iPixel = 0;
			for (int j = 0; j < bitmapContext.Height; j++) {
				for (int i = 0; i < bitmapContext.Width; i++) {
					myImageData [i, j].R = data [iPixel++];
					myImageData [i, j].G = data [iPixel++];
					myImageData [i, j].B = data [iPixel++];
					myImageData [i, j].A = data [iPixel++];
				}
			}
			return myImageData;
		}

		public static Bgra8[,] ToBGRA8(this CGImage _image, int width, int height){
			if (_image == null) 
				return null;
			
			byte[] _bitmapData = null;
			// _bitmapData receives the buffer that backs _context, so the pixels drawn on the next
			// line can be read straight from it.
			var _context = CreateRgbaBitmapContext(width, height, ref _bitmapData);
			var bounds = CGRect.FromLTRB (0, 0, width, height);

			_context.DrawImage (bounds, _image);

			//  create a place to hold image data
			Bgra8[,] myImageData = (Bgra8[,])Array.CreateInstance(typeof(Bgra8), width, height);

			// read out the data
			int iPixel = 0;
			for (int j = 0; j < height; j++) {
				for (int i = 0; i < width; i++) {
					// The buffer is premultiplied while GetImage takes straight colour, so divide by alpha.
					byte a = _bitmapData [iPixel + 3];
					myImageData [i, j].R = Unpremultiply (_bitmapData [iPixel++], a);
					myImageData [i, j].G = Unpremultiply (_bitmapData [iPixel++], a);
					myImageData [i, j].B = Unpremultiply (_bitmapData [iPixel++], a);
					myImageData [i, j].A = _bitmapData [iPixel++];
				}
			}
			return myImageData;
		}

		static byte Unpremultiply(byte c, byte a){
			// Rounds to the nearest value: c = 64, a = 128 gives (16320 + 64) / 128 = 128. A zero
			// alpha leaves c as it is, which avoids dividing by zero.
			return a == 0 ? c : (byte)((c * 255 + a / 2) / a);
		}

		public static Bgra8[,] ToBGRA8(string filePath, ref int width, ref int height){
			if (string.IsNullOrEmpty (filePath))
				return null;

			// width and height are written back through ref for the caller.
			var imageRep = (NSBitmapImageRep)NSBitmapImageRep.ImageRepFromFile (filePath);
			width = (int)imageRep.PixelsWide;
			height = (int)imageRep.PixelsHigh;

			//  create a place to hold image data
			Bgra8[,] myImageData = (Bgra8[,])Array.CreateInstance(typeof(Bgra8), width, height);

			// read out the data
			for (int x = 0; x < width; x++) {
				for (int y = 0; y < height; y++) {
					nfloat red, green, blue, alpha;
					// Each pixel is converted to device RGB so that GetRgba returns components
					// from 0 to 1.
					imageRep.ColorAt (x, y).UsingColorSpace((string)NSColorSpace.DeviceRGB).GetRgba (out red, out green, out blue, out alpha);

					// Scaling truncates: 0.5 becomes 127.
					myImageData [x, y].R = (byte)(red * 255);
					myImageData [x, y].G = (byte)(green * 255);
					myImageData [x, y].B = (byte)(blue * 255);
					myImageData [x, y].A = (byte)(alpha * 255);
				}
			}
			return myImageData;
		}

		public static CGSize GetSize(this CGImage _image, ref int width, ref int height){
			if (_image == null)
				return CGSize.Empty;

			var imageRep = new NSBitmapImageRep(_image);
			width = (int)imageRep.PixelsWide;
			height = (int)imageRep.PixelsHigh;

			return new CGSize (width, height);
		}

		public static CGImage GetImage(this Bgra8[,] imageData, int myWidth, int myHeight){
			var context = CreateRgbaBitmapContext (myWidth, myHeight);
			// Flipping the transform makes row j = 0 of the array land at the top of the image.
			context.TranslateCTM (0.0f, myHeight);
			context.ScaleCTM (1.0f, -1.0f);
	
			// put the data on to the image in CGImage to CGContext
			for (int j=0; j<myHeight; j++) {
				for (int i=0; i<myWidth; i++) {
					// The fill colour is interpreted in the device RGB space of the context, with
					// each byte divided by 255.
					context.SetFillColor (imageData [i, j].R / 255f, imageData [i, j].G / 255f, imageData [i, j].B / 255f, imageData [i, j].A / 255f);
					context.FillRect (CGRect.FromLTRB (i, j, i + 1, j + 1));
				}
			}

			var resultImg = context.AsBitmapContext().ToImage();
			// The image is taken before the context is disposed.
			context.Dispose ();
			return resultImg;
		}

		public static CGBitmapContext CreateRgbaBitmapContext(int width, int height){
			byte[] bitmapData = null;
			return CreateRgbaBitmapContext (width, height, ref bitmapData);
		}

		/// <summary>
		/// The new buffer is returned through bitmapData so the caller can read pixels after
		/// drawing. The context uses 4 bytes per pixel with premultiplied alpha last. It returns
		/// null only when both width and height are 0.
		/// </summary>
		public static CGBitmapContext CreateRgbaBitmapContext(int width, int height, ref byte[] bitmapData){
			CGBitmapContext context = null;
			CGColorSpace 	colorSpace;
			int 			bitmapByteCount;
			int 			bitmapBytesPerRow;

			if (width == 0 && height == 0) {
				bitmapData = null;
				return null;
			}

			bitmapBytesPerRow   = (width * 4);		// 4 bytes (r,g,b, alpha) per pixel
			bitmapByteCount     = (bitmapBytesPerRow * height);
			colorSpace = CGColorSpace.CreateDeviceRGB();

			bitmapData = new byte[bitmapByteCount];

			if (bitmapData == null) {
				Console.WriteLine ("Memory not allocated");
				return null;
			}

			context = new CGBitmapContext(bitmapData, width, height, 8, bitmapBytesPerRow,
				colorSpace, CGImageAlphaInfo.PremultipliedLast); // RGBA

			if (context == null) {
				bitmapData = null;
				Console.WriteLine ("Failed tp create context");
				return null;
			}

			colorSpace.Dispose ();
			// The context starts fully transparent.
			context.ClearRect (CGRect.FromLTRB (0, 0, width, height));
			return context;
		}

		/// <summary>
		/// A single-channel variant with 1 byte per pixel, no alpha, and its buffer handed out
		/// through bitmapData.
		/// </summary>
		public static CGBitmapContext CreateGrayscaleBitmapContext(int width, int height, out byte[] bitmapData){
			CGBitmapContext context = null;
			CGColorSpace 	colorSpace;
			int 			bitmapByteCount;
			int 			bitmapBytesPerRow;

			bitmapBytesPerRow   = width;
			bitmapByteCount     = (bitmapBytesPerRow * height);
			colorSpace = CGColorSpace.CreateDeviceGray ();

			bitmapData = new byte[bitmapByteCount];

			if (bitmapData == null) {
				Console.WriteLine ("Memory not allocated");
				return null;
			}

			context = new CGBitmapContext(bitmapData, width, height, 8, bitmapBytesPerRow,
				colorSpace, CGImageAlphaInfo.None);

			if (context == null) {
				bitmapData = null;
				Console.WriteLine ("Failed tp create context");
				return null;
			}

			colorSpace.Dispose ();
			context.ClearRect (CGRect.FromLTRB (0, 0, width, height));
			return context;
		}
	}

	public static class MathExtentions{
		public static CGPoint RotatePoint(this CGPoint point, int angle, CGPoint origin){
			// The angle is in degrees. With origin (0,0) and angle 90, the point (1,0) becomes
			// (0,-1).
			double rAngle = angle / 180f * Math.PI;
			double cos = Math.Cos (rAngle);
			double sin = Math.Sin (rAngle);

			nfloat xTemp = point.X - origin.X;
			nfloat yTemp = point.Y - origin.Y;

			double rotatedX = xTemp * cos + yTemp * sin + origin.X;
			double rotatedY = -xTemp * sin + yTemp * cos + origin.Y;
			return new CGPoint(rotatedX, rotatedY);
		}

		public static nfloat Distance(this CGPoint p1, CGPoint p2){
			// Euclidean distance between the two points.
			return (nfloat)Math.Sqrt (Math.Pow ( Math.Abs((double)(p2.X - p1.X)) , 2) + Math.Pow( Math.Abs((double)(p2.Y - p1.Y)), 2));
		}
	}

	public static class ImageExtentions{
		public static CGImage Feather(this CGImage image, float feather){
			nint _width = image.Width;
			nint _height = image.Height;

			byte[] bitmapData = null;
			int bytesPerPixel = 4;
			var ctx = CGBitmapContextExtensions.CreateRgbaBitmapContext((int)_width, (int)_height, ref bitmapData);
			var rect = CGRect.FromLTRB (0, 0, _width, _height);
			ctx.DrawImage (rect, image);

			/* get the pixel buffer for the mask */
			int index = 0;
			var n = _width * _height;
			// The feather width is a fraction of half the image width: feather = 0.2 on a width of
			// 100 gives 10 pixels.
			var feathery = (int)(feather * (float)(_width / 2));

			for (int i = 0; i < n; ++i) {
				var alphaIndex = index + 3;
				// Only pixels with alpha above 100 are faded.
				if (bitmapData [alphaIndex] > 100) {
					var borderRow = getBorderRow (alphaIndex, _width, _height);
					if (borderRow < feathery) {
						// Integer division sets the step size. With feathery = 10, 255 / 11 = 23,
						// so a pixel with borderRow 3 gets alpha 23 * 4 = 92.
						int alpha = feathery > 0 ? 255 / (feathery + 1) * (borderRow + 1) : bitmapData [alphaIndex];
						var factor = (double)alpha / bitmapData [alphaIndex];
						bitmapData [alphaIndex] = (byte)alpha;
						// The colour bytes are premultiplied, so they are scaled by the same ratio
						// as the alpha.
						bitmapData [alphaIndex - 1] = (byte)(bitmapData [alphaIndex - 1] * factor);
						bitmapData [alphaIndex - 2] = (byte)(bitmapData [alphaIndex - 2] * factor);
						bitmapData [alphaIndex - 3] = (byte)(bitmapData [alphaIndex - 3] * factor);
					}
				}
				index += bytesPerPixel;
			}
			// The result is built from the same context whose buffer was edited in place.
			return ctx.AsBitmapContext().ToImage();
		}

		/// <summary>
		/// Converts a byte offset into a pixel index, a row (index / width) and a column (index %
		/// width), then returns half the width minus the integer distance of that pixel from the
		/// centre. For width 100 and the pixel at column 10, row 50, the offsets are 40 and 0, so
		/// the result is 50 - 40 = 10. The result is negative outside the inscribed circle.
		/// </summary>
		static int getBorderRow(int alphaIndex, nint width, nint height){
			var indexInt = alphaIndex / 4;
			var y = (height / 2) - indexInt / width;
			var x = (width / 2) - indexInt % width;

			// get the distance of this point to the center of the mask (width/2, height/2)
			var distanceToCenter = (nint)Math.Sqrt (x*x+y*y);
			var borderRow = (int)(width / 2 - distanceToCenter);
			return borderRow;
		}


		/// <summary>
		/// Returns true when the pixel's truncated distance from the centre equals half the width
		/// minus row. This places the pixel on ring number row, counted in from the circle's edge,
		/// using the same measure as getBorderRow.
		/// </summary>
		static bool IsBorder(byte[] rawData, int alphaIndex, int row, nint width, nint height){
			int indexInt = alphaIndex / 4;

			//get the distance of this point to the center of the mask (width/2, height/2)
			nint y = (height / 2) - indexInt / width;
			nint x = (width / 2) - indexInt % width;
			nint distanceToCenter = (nint)Math.Sqrt (x*x+y*y);

			return distanceToCenter == (width / 2 - row);
		}
	}
}
