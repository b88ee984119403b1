/*
 * Draws a white circle outline, 2 points wide and inset 2 points, inside the area being redrawn,
 * but only when that area is tall enough or square. All four constructors call an empty
 * Initialize, so they only set up the base view.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	public class CustomView:NSView
	{
		public CustomView(IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		[Export ("initWithCoder:")]
		public CustomView(NSCoder coder):base (coder)
		{
			Initialize ();
		}
		[Export ("initWithFrame:")]
		public CustomView(CGRect frameRect):base(frameRect)
		{
			Initialize ();
		}

		public CustomView ()
		{
			Initialize ();
		}

		void Initialize()
		{

		}

		public override void DrawRect (CGRect dirtyRect)
		{
			var buffer = 2;
			var minimumSize = 50;
			base.DrawRect (dirtyRect);

            var circleRect = new CGRect(dirtyRect.Location.X+buffer,dirtyRect.Location.Y+buffer,dirtyRect.Size.Width-(buffer*2),dirtyRect.Size.Height-(buffer*2));
			// The circle is drawn if the inset rect is at least 50 high or is square. For example,
			// a 40x40 area gives 36x36 and is drawn, while a 100x30 area gives 96x26 and is
			// skipped.
			if (circleRect.Height >= minimumSize || circleRect.Width == circleRect.Height) {
				NeedsDisplay = true;
				var strokeColor = NSColor.White;
				strokeColor.SetStroke ();

				var circlePath = new NSBezierPath();
                Console.WriteLine("circle Rect: X= {0}, Y={1}, Width={2}, Height={3}",circleRect.X,circleRect.Y,circleRect.Width,circleRect.Height);
                circlePath.AppendPathWithOvalInRect(circleRect);
				circlePath.LineWidth = 2;
				circlePath.Stroke ();
			}
		}
	}
}
