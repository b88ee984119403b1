/*
 * An image view that reports mouse down, up and drag through events. On each drag it also reports
 * how far the pointer moved since the previous down or drag event.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	[Register("MovableButton")]
	public class MovableButton: NSImageView
	{
		/// <summary>
		/// Window location of the last mouse down or drag. It advances on every drag, so each
		/// offset is measured from the previous event.
		/// </summary>
		CGPoint _originPoint;
		public MovableButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
        public MovableButton(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
        public MovableButton(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		public MovableButton()
		{
			Initialize();
		}

		void Initialize()
		{
		}

		public event EventHandler<NSEvent> OnDown;
        public event EventHandler<NSEvent> OnUp;
        public event EventHandler<NSEvent> OnDrag;
        public event EventHandler<CGPoint> OnDragOffset;

		public override void MouseDown(NSEvent downEvent)
        {
            base.MouseDown(downEvent);
            _originPoint = downEvent.LocationInWindow;
            OnDown?.Invoke(this, downEvent);
        }

        public override void MouseUp(NSEvent upEvent)
        {
            base.MouseUp(upEvent);
            OnUp?.Invoke(this, upEvent);
        }

        public override void MouseDragged(NSEvent dragEvent)
        {
            base.MouseDragged(dragEvent);
            OnDrag?.Invoke(this, dragEvent);
            // The offset is previous minus current, with each part truncated to an integer:
            // previous (10, 10) and current (15.7, 8) give (-5, 2). The origin then moves to the
            // exact current location.
            var offset = new CGPoint((int)(_originPoint.X - dragEvent.LocationInWindow.X),
                               (int)(_originPoint.Y - dragEvent.LocationInWindow.Y));
            _originPoint = dragEvent.LocationInWindow;
            OnDragOffset?.Invoke(this, offset);
        }
	}
}
