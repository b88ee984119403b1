// Stand-in for Apple's CoreGraphics: CGColor and CGColorSpace (device RGB and device gray).
using System;
using SkiaSharp;

namespace CoreGraphics
{
	public partial class CGColorSpace : IDisposable
	{
		internal bool IsGray { get; }

		CGColorSpace (bool gray) { IsGray = gray; }

		public static CGColorSpace CreateDeviceRGB () => new CGColorSpace (false);
		public static CGColorSpace CreateDeviceGray () => new CGColorSpace (true);

		/// <summary>
		/// Frees nothing, as no native colour space is held, where Apple's binding releases its
		/// handle.
		/// </summary>
		public void Dispose () { }
	}

	public partial class CGColor
	{
		public nfloat[] Components { get; }

		public CGColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new [] { red, green, blue, alpha }; }
		public CGColor (nfloat gray, nfloat alpha) { Components = new [] { gray, alpha }; }

		internal SKColor SKColor {
			get {
				var c = Components;
				return c.Length == 2 ? new SKColor (Byte (c [0]), Byte (c [0]), Byte (c [0]), Byte (c [1])) : new SKColor (Byte (c [0]), Byte (c [1]), Byte (c [2]), Byte (c [3]));
			}
		}

		static byte Byte (nfloat v) => (byte)Math.Round (Math.Clamp ((double)v, 0, 1) * 255);
	}
}
