// Stand-in for Apple's AppKit NSColor and NSColorSpace: RGBA colours that set the current context's fill and stroke.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSColor
	{
		readonly nfloat red, green, blue, alpha;
		CGColor cgColor;

		NSColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
		}

		public static NSColor White => FromWhite (1, 1);
		public static NSColor Black => FromWhite (0, 1);
		public static NSColor Clear => FromWhite (0, 0);
		public static NSColor DarkGray => FromWhite (1 / 3f, 1);
		public static NSColor LightGray => FromWhite (2 / 3f, 1);
		public static NSColor Red => FromRgba (1f, 0f, 0f, 1f);
		public static NSColor Green => FromRgba (0f, 1f, 0f, 1f);
		public static NSColor Blue => FromRgba (0f, 0f, 1f, 1f);

		public static NSColor FromRgba (nfloat red, nfloat green, nfloat blue, nfloat alpha) => new NSColor (red, green, blue, alpha);
		public static NSColor FromRgba (int red, int green, int blue, int alpha) => FromRgba (red / 255f, green / 255f, blue / 255f, alpha / 255f);
		// Xamarin's nfloat took doubles implicitly; NFloat does not.
		public static NSColor FromRgba (double red, double green, double blue, double alpha) => FromRgba ((nfloat)red, (nfloat)green, (nfloat)blue, (nfloat)alpha);
		/// <summary>
		/// Calibrated and device colours are the same here; AppKit keeps them in separate colour
		/// spaces and converts between them.
		/// </summary>
		public static NSColor FromCalibratedRgba (nfloat red, nfloat green, nfloat blue, nfloat alpha) => FromRgba (red, green, blue, alpha);
		public static NSColor FromWhite (nfloat white, nfloat alpha) => FromRgba (white, white, white, alpha);

		public static NSColor FromCGColor (CGColor cgColor)
		{
			var c = cgColor.Components;
			return c.Length == 2 ? FromWhite (c [0], c [1]) : FromRgba (c [0], c [1], c [2], c [3]);
		}

		// A pattern is not carried into CoreGraphics here: it paints as clear.
		public static NSColor FromPatternImage (NSImage image) => Clear;

		public CGColor CGColor => cgColor ??= new CGColor (red, green, blue, alpha);

		public NSColor ColorWithAlphaComponent (nfloat alpha) => FromRgba (red, green, blue, alpha);
		/// <summary>
		/// The name is ignored and this colour comes back unchanged, where AppKit converts to the
		/// named space and can return null when it cannot.
		/// </summary>
		public NSColor UsingColorSpace (string colorSpaceName) => this;

		public void GetRgba (out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
		{
			red = this.red;
			green = this.green;
			blue = this.blue;
			alpha = this.alpha;
		}

		public void Set ()
		{
			SetFill ();
			SetStroke ();
		}

		public void SetFill () => NSGraphicsContext.CurrentContext?.CGContext.SetFillColor (CGColor);
		public void SetStroke () => NSGraphicsContext.CurrentContext?.CGContext.SetStrokeColor (CGColor);

		public void DrawSwatchInRect (CGRect rect)
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null)
				return;
			context.SaveState ();
			context.SetFillColor (CGColor);
			context.FillRect (rect);
			context.RestoreState ();
		}
	}

	public partial class NSColorSpace
	{
		public static string DeviceRGB => "NSDeviceRGBColorSpace";
	}
}
