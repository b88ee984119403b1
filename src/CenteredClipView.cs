/*
 * Keeps a scroll view's document centered when it is smaller than the visible area, by moving the
 * clip bounds origin that AppKit proposes.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register("CenteredClipView")]
	public class CenteredClipView: NSClipView
	{
		public CenteredClipView()
		{
			Initialize();
		}

		public CenteredClipView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public CenteredClipView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		void Initialize()
		{
			
		}

		public override CGRect ConstrainBoundsRect(CGRect proposedBounds)
		{
			CGRect rect = base.ConstrainBoundsRect(proposedBounds);
            NSView docView = DocumentView;
			if (docView != null)
			{
				if (rect.Size.Width > docView.Frame.Size.Width)
				{
					// The origin goes negative by half the excess: a document 400 wide in a clip
					// 600 wide gives X = -100, which leaves 100 points of margin on each side.
					rect.X = (docView.Frame.Width - rect.Width) / 2;
				}

				if (rect.Size.Height > docView.Frame.Size.Height)
				{
					rect.Y = (docView.Frame.Height - rect.Height) / 2;
				}
			}
			return rect;
		}
	}
}
