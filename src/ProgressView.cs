/*
 * Draws a horizontal progress bar as a coloured sublayer over a half-transparent white backing
 * layer. The sublayer's width follows Progress as a percentage of the view width, and its colour
 * depends on the brand setting.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register ("ProgressView")]
	public class ProgressView : NSView
	{
		CALayer _progressLayer;
		int _progress = 0;

		public ProgressView (IntPtr handle) : base (handle)
		{
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.FromWhite (1f, 0.5f).CGColor;
			_progressLayer = new CALayer ();
			if (PERConstants.sharedObject().brand == 1) {
				_progressLayer.BackgroundColor = NSColor.FromRgba (247f/255f, 150f/255f, 30f/255f, 1f).CGColor;
			}else{
				_progressLayer.BackgroundColor = NSColor.FromRgba (0.3373f, 0.6157f, 0.898f, 1.0f).CGColor;
			}
		}

		public override bool Hidden {
			get {
				return base.Hidden;
			}
			set {
				// Any change to Hidden, in either direction, empties the bar first.
				this.Progress = 0;
				base.Hidden = value;
			}
		}

		public int Progress {
			get {
				return _progress;
			}
			set {
				_progress = value;
				// Display redraws at once, running DrawRect, which resizes the layer.
				this.Display ();
			}
		}


		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Starts at zero width; the sublayer is attached only after the nib has loaded.
			_progressLayer.Frame = new CGRect(0f,0f,0f,Frame.Size.Height);

			Layer.AddSublayer (_progressLayer);
		}

		public override void DrawRect (CGRect dirtyRect)
		{
			// Dividing by 100f keeps the fraction from being truncated to zero: width 200 at
			// progress 25 gives 200 × 0.25 = 50.
			_progressLayer.Frame = new CGRect (0f,0f,Frame.Size.Width * (this._progress/100f),Frame.Size.Height);
			base.DrawRect (dirtyRect);
		}
	}
}
