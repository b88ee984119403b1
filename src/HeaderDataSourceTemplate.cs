/*
 * Holds one right-panel header's display data: its title, the same title as an NSString used as
 * the header's single child item, an open flag and a background image. The constructor runs the
 * given image through gradientImage, which draws it into an RGBA bitmap and lays a
 * black-to-transparent horizontal fade over it. The result is wrapped in a new NSImage at the
 * source image's size.
 */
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
		public NSString headerChild;
		public NSImage headerBackgroundImage;
		public bool isOpen;

		public HeaderDataSourceTemplate (string title,NSImage backgroundImage,bool isHeaderOpen)
		{
			headerTitle = title;
			headerChild = new NSString (title);
			headerBackgroundImage = new NSImage (gradientImage (backgroundImage),backgroundImage.Size);
			isOpen = isHeaderOpen;
		}//init HeaderDataSourceTemplate.

		CGImage gradientImage(NSImage image) {
			CGRect rect = CGRect.FromLTRB (0, 0, image.Size.Width, image.Size.Height);

			CGColor start = AppKit.NSColor.FromRgba (0f, 0f, 0f, 1f).CGColor;
			CGColor end = AppKit.NSColor.FromRgba (0, 0, 0, 0).CGColor;

			CGColor[] colors = new CGColor[]{ start, end };
			nfloat[] locations = new nfloat[]{ 0.0f, 1.0f };

			using var colorSpace = CGColorSpace.CreateDeviceRGB ();
			using var gradient = new CGGradient (colorSpace, colors, locations);
			CGPoint startPoint = new CGPoint (0, 0);
			// The fade runs from opaque black at x = 0 to fully transparent at the horizontal
			// middle. Only DrawsBeforeStartLocation is set, so nothing is painted past the end
			// point. For a 300-wide image the fade covers x 0 to 150, and the right half keeps the
			// original pixels.
			CGPoint endPoint = new CGPoint (rect.GetMidX (), 0);
			// The bitmap size is the image size truncated to whole pixels, so a 300.6-wide image
			// draws into a 300-wide context.
			using var cg = CGBitmapContextExtensions.CreateRgbaBitmapContext((int) rect.Width, (int) rect.Height);
			cg.DrawImage (rect, image.CGImage);
			// The clip takes the image's rect as its path; a clip with no path would empty it.
			cg.AddRect (rect);
			cg.Clip ();
			cg.DrawLinearGradient (gradient, startPoint, endPoint,CGGradientDrawingOptions.DrawsBeforeStartLocation);
			return cg.ToImage ();
		}//gradientImage.
	}//class HeaderDataSourceTemplate
}
