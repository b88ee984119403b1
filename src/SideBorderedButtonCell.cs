/*
 * Button cell that paints its host view's layer: the brand colour normally, a pressed colour while
 * highlighted and grey when disabled. It also gives the layer a one-point black border on the
 * first draw after the nib loads.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    [Register ("SideBorderedButtonCell")]
	public class SideBorderedButtonCell : NSButtonCell
	{
		private NSColor _color = NSColor.FromRgba (0.012f, 0.463f, 0.851f, 1.0f);
		private NSColor _disabledColor = NSColor.FromRgba (125.0f/255.0f, 125.0f/255.0f, 125.0f/255.0f, 1.0f);
		private NSColor _highlightedColor = NSColor.FromRgba (0.0f, 0.337f, 0.616f, 1.0f);
		private Boolean _shouldDoFirstDraw = false;
        
		public SideBorderedButtonCell (IntPtr handle) : base (handle)
		{
			// Brand 1 replaces both the normal and the pressed colour; the disabled grey is the
			// same for every brand.
			if (PERConstants.sharedObject ().brand == 1) {
				_color = NSColor.FromRgba (0.9686f, 0.5882f, 0.1176f, 1f);
				_highlightedColor = NSColor.FromRgba (247.0f/255.0f, 150.0f/255.0f, 30.0f/255.0f, 0.7f);
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Arms the one-time layer setup that runs in the next DrawWithFrame.
			_shouldDoFirstDraw = true;
		}

		public override CGRect TitleRectForBounds (CGRect theRect)
		{
			CGRect rect = base.TitleRectForBounds (theRect);

			CGSize size = AttributedStringValue.Size;
			// Moves the title up by 7% of the spare height: bounds 30 high with text 16 high gives
			// Y = theRect.Y − 0.98.
			rect.Y = theRect.Y - ((theRect.Size.Height - size.Height) * 0.07f);
			
			return rect;
		}
		public override void Highlight (bool highlight, CGRect withFrame, NSView inView)
		{
			if (highlight) {
				inView.Layer.BackgroundColor = _highlightedColor.CGColor;
			}else{
				inView.Layer.BackgroundColor = _color.CGColor;
			}
		}
		public override void DrawWithFrame (CGRect cellFrame, NSView inView)
		{
			base.DrawWithFrame (cellFrame, inView);

			if (_shouldDoFirstDraw) {
				// The layer is enabled here, and Highlight writes to inView.Layer on the same
				// view.
				inView.WantsLayer = true;
				inView.Layer.BorderColor = NSColor.Black.CGColor;
				inView.Layer.BorderWidth = 1;
				inView.Layer.BackgroundColor = _color.CGColor;

				_shouldDoFirstDraw = false;
			}

			// Every draw resets the background from the enabled state, replacing whatever
			// Highlight last set.
			if (this.Enabled) {
				inView.Layer.BackgroundColor = _color.CGColor;
			}else{
				inView.Layer.BackgroundColor = _disabledColor.CGColor;
			}
		}
    }
}
