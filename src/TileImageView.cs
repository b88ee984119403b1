/*
 * Fills a borderless custom box with a repeating pattern of the crop_background.png image. Every
 * constructor sets this up.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("TileImageView")]
	public class TileImageView: NSBox
	{
		public TileImageView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public TileImageView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
        public TileImageView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		public TileImageView()
		{
			Initialize();
		}

		void Initialize()
		{
			// A box must be of the custom type for FillColor to paint its background.
			BoxType = NSBoxType.Custom;
			BorderType = NSBorderType.NoBorder;
			var tile = new NSImage("crop_background.png");
			// A pattern color tiles the image across the whole fill area instead of stretching it.
			FillColor = NSColor.FromPatternImage(tile);
		}
	}
}
