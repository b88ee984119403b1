/*
 * A pop-up button whose nested cell draws its own bezel. The bezel is a rounded rectangle inset
 * from the frame, filled and outlined, with up and down arrow images from ImageResource near its
 * right edge. Initialize installs that cell in every constructor, so the look applies whether the
 * button comes from a nib or from code.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("PERPopUpButton")]
	public class PERPopUpButton: NSPopUpButton
	{
		#region PERPopUpButtonCell
		class PERPopUpButtonCell: NSPopUpButtonCell
		{
			public override void DrawBezelWithFrame(CGRect frame, NSView controlView)
            {
                // The frame is inset by 2.5 points on each side, so width and height shrink by 5.
                // This keeps the 1-point outline stroked around the path inside the frame.
                var reDrawRect = new CGRect(frame.X + 2.5f,
                                           frame.Y + 2.5f,
                                           frame.Width - 5,
                                           frame.Height - 5);
                var path = new NSBezierPath();
                path.AppendPathWithRoundedRect(reDrawRect, 3, 3);

                // Both gradient stops are the same color, so the fill is uniform.
                var color1 = NSColor.FromCalibratedRgba(0.1882353f, 0.1882353f, 0.1882353f, 1);
                var color2 = NSColor.FromCalibratedRgba(0.1882353f, 0.1882353f, 0.1882353f, 1);
                var gradient = new NSGradient(color1, color2);
                gradient.DrawInBezierPath(path, -90);
                //draw the outer border
                var outerBorderColor = NSColor.FromCalibratedRgba(0f, 0f, 0f, 1);
                outerBorderColor.Set();
                path.LineWidth = 1f;
                path.Stroke();

                // Each arrow is 8x4 and starts 16 points left of the inset rectangle's right edge.
                // Its Y is 3 points above or below half the inset height, measured from the
                // origin, not from the rectangle's Y.
                var rectUp = new CGRect(new CGPoint(reDrawRect.Right - 16, reDrawRect.Height / 2 + 3), new CGSize(8, 4));
                var rectDown = new CGRect(new CGPoint(reDrawRect.Right - 16, reDrawRect.Height / 2 - 3), new CGSize(8, 4));
                // The source rectangle covers the whole image, so the full arrow image is scaled
                // into the 8x4 target at full opacity.
                ImageResource.SharedInstance().STEPPER_ARROW_UP.DrawInRect(rectUp, new CGRect(CGPoint.Empty,
                                                                                              ImageResource.SharedInstance().STEPPER_ARROW_UP.Size),
                                                                           NSCompositingOperation.SourceAtop, 1);
                ImageResource.SharedInstance().STEPPER_ARROW_DOWN.DrawInRect(rectDown, new CGRect(CGPoint.Empty,
                                                                                                  ImageResource.SharedInstance().STEPPER_ARROW_DOWN.Size),
                                                                             NSCompositingOperation.SourceAtop, 1);
            }
		}
		#endregion

		public PERPopUpButton()
		{
			Initialize();
		}

		public PERPopUpButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public PERPopUpButton(CGRect frameRect) : base(frameRect, true)
		{
			Initialize();
		}

		void Initialize()
		{
			// Replacing the cell is what applies the custom bezel; it must happen in every
			// constructor. The menu, pull-down setting and selection of the cell it replaces (one
			// decoded from a nib, or the frame constructor's) carry over to the new cell.
			var menu = Menu;
			var pullsDown = PullsDown;
			var selectedItem = SelectedItem;
			Cell = new PERPopUpButtonCell();
			Menu = menu;
			PullsDown = pullsDown;
			SelectItem(selectedItem);
		}
	}
}
