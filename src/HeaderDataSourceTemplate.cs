using System;
using CoreGraphics;
using Foundation;
using AppKit;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public class HeaderDataSourceTemplate : NSObject
	{
		public string headerTitle;
		public NSImage headerBackgroundImage;
		public bool isOpen;

		public HeaderDataSourceTemplate (string title,NSImage backgroundImage,bool isHeaderOpen)
		{
			headerTitle = title;
			// The background is replaced by a shaded copy at the original point size.
			headerBackgroundImage = new NSImage (gradientImage (backgroundImage),backgroundImage.Size);
			isOpen = isHeaderOpen;
		}//init HeaderDataSourceTemplate.

		/// <summary>
		/// Draws the image, then paints a gradient from opaque black at the left edge to clear at
		/// the horizontal midpoint. For a 300 px wide image, the fade ends at x = 150.
		/// </summary>
		CGImage gradientImage(NSImage image) {
			CGRect rect = CGRect.FromLTRB (0, 0, image.Size.Width, image.Size.Height);

			CGColor start = AppKit.NSColor.FromRgba (0, 0, 0, 1).CGColor;
			CGColor end = AppKit.NSColor.FromRgba (0, 0, 0, 0).CGColor;

			CGColor[] colors = new CGColor[]{ start, end };
			nfloat[] locations = new nfloat[]{ 0.0f, 1.0f };

			var gradient = new CGGradient (CGColorSpace.CreateDeviceRGB (), colors, locations);
			CGPoint startPoint = new CGPoint (0, 0);
			CGPoint endPoint = new CGPoint (rect.GetMidX (), 0);
			// The bitmap is sized in whole pixels from the point size, so fractional sizes are
			// truncated.
			var cg = CGBitmapContextExtensions.CreateRgbaBitmapContext((int) rect.Width, (int) rect.Height);
			cg.DrawImage (rect, image.CGImage);
			// Clip with no path set empties the clip, so whether the gradient shows depends on the
			// context's path state.
			cg.Clip ();
			cg.DrawLinearGradient (gradient, startPoint, endPoint,CGGradientDrawingOptions.DrawsBeforeStartLocation);
			return cg.ToImage ();
		}//gradientImage.
	}//class HeaderDataSourceTemplate
}
