/*
 * Draws an indeterminate spinning indicator centred in this view and, while interactionEnabled is
 * false, lets clicks fall through to the views beneath it. Both constructors build the spinner,
 * and every Frame change re-centres it.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
namespace PhotoEraser.Mac
{
	[Register ("ActivityIndicator")]
	public class ActivityIndicator : NSView
    {
		public NSProgressIndicator progressIndicator;

		/// <summary>
		/// HitTest reads this flag, so it decides whether the view can receive mouse events at all.
		/// </summary>
		public Boolean interactionEnabled = false;

		public ActivityIndicator (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		public ActivityIndicator ()
		{
			Initialize ();
		}
		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// A view from a nib already has its spinner from the handle constructor.
			if (progressIndicator == null)
				Initialize ();
		}

		private void Initialize()
		{
			WantsLayer = true;

			progressIndicator = new NSProgressIndicator ();
			progressIndicator.Style = NSProgressIndicatorStyle.Spinning;
			progressIndicator.Indeterminate = true;
			progressIndicator.MinValue = 0;
			progressIndicator.MaxValue = 100;
			progressIndicator.DoubleValue = 0.0f;

			AddSubview (progressIndicator);
		}

		public override CGRect Frame {
			get {
				return base.Frame;
			}
			set {
				base.Frame = value;
				// The spinner is always 50 by 50 and centred, so a 200 by 100 frame places it at
				// (75, 25).
				progressIndicator.Frame = new CGRect ((value.Size.Width / 2) - 25, (value.Size.Height / 2) - 25, 50, 50);
			}
		}

		public void startAnimation()
		{
			progressIndicator.StartAnimation (null);
		}

		public override void RemoveFromSuperview ()
		{
			// The animation stops before the view leaves its superview.
			progressIndicator.StopAnimation (null);
			base.RemoveFromSuperview ();
		}

		public override void MouseDown (NSEvent theEvent)
		{
		}
		public override void MouseDragged (NSEvent theEvent)
		{
		}

		public override void MouseUp (NSEvent theEvent)
		{
		}

		public override NSView HitTest (CGPoint aPoint)
		{
			if (!interactionEnabled) {
				// A null hit result makes the window pass the click to whatever lies underneath.
				return null;
			}
			return base.HitTest (aPoint);
		}
	}
}
