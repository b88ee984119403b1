/*
 * Button cell that recolors its attributed title while pressed and back to white on release.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using CoreText;

namespace PhotoEraser.Mac
{
	[Register ("RecentOpenButtonCell")]
	public class RecentOpenButtonCell : NSButtonCell
	{
		public Boolean isSelectable = true;

		public RecentOpenButtonCell (IntPtr handle) : base (handle)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

		public override void Highlight (bool highlight, CGRect withFrame, NSView inView)
		{
			// isSelectable starts true, so recoloring only happens after it is set to false.
			if (isSelectable) {
				return;
			}

			PERConstants con = PERConstants.sharedObject();
			if (highlight) {
				AttributedTitle = (NSAttributedString)con.colorButtonTitle(AttributedTitle, con.helpButtonPressedColor);
			}else{
				AttributedTitle = (NSAttributedString)con.colorButtonTitle (AttributedTitle, NSColor.White);
			}

		}
	}
}
