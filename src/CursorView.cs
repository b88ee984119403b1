using System;
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Transparent view with its own cursor (see TransparentCursorView) that reports the mouse in
	/// its own coordinates, and on each drag the step moved since the previous event, as
	/// MovableButton does.
	/// </summary>
	[Register("CursorView")]
	public class CursorView : TransparentCursorView
	{
		CGPoint _originPoint;

		public CursorView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public CursorView(NSCoder coder) : base(coder)
		{
		}

		public event EventHandler<CGPoint> OnDown;
		public event EventHandler<CGPoint> OnUp;
		public event EventHandler<CGPoint> OnDragged;
		public event EventHandler<CGPoint> OnDragOffset;
		public event EventHandler<CGPoint> OnMouseMoved;
		public event EventHandler<CGPoint> OnMouseEntered;
		public event EventHandler<CGPoint> OnMouseExited;

		CGPoint LocationOf(NSEvent theEvent)
		{
			return ConvertPointFromView(theEvent.LocationInWindow, null);
		}

		// A view with press, drag or release handlers keeps those events, so a handle never also
		// drives a view under it; one without passes them on like TransparentCursorView.
		bool HandlesPresses => OnDown != null || OnUp != null || OnDragged != null || OnDragOffset != null;

		public override void MouseDown(NSEvent theEvent)
		{
			if (!HandlesPresses)
			{
				base.MouseDown(theEvent);
				return;
			}
			_originPoint = theEvent.LocationInWindow;
			OnDown?.Invoke(this, LocationOf(theEvent));
		}

		public override void MouseUp(NSEvent theEvent)
		{
			if (!HandlesPresses)
			{
				base.MouseUp(theEvent);
				return;
			}
			OnUp?.Invoke(this, LocationOf(theEvent));
		}

		public override void MouseDragged(NSEvent theEvent)
		{
			if (!HandlesPresses)
			{
				base.MouseDragged(theEvent);
				return;
			}
			OnDragged?.Invoke(this, LocationOf(theEvent));
			// Previous minus current in window coordinates, truncated to whole points, as in
			// MovableButton: dragging right or up gives negative values.
			var p = new CGPoint((int)(_originPoint.X - theEvent.LocationInWindow.X),
			                    (int)(_originPoint.Y - theEvent.LocationInWindow.Y));
			_originPoint = theEvent.LocationInWindow;
			OnDragOffset?.Invoke(this, p);
		}

		public override void MouseMoved(NSEvent theEvent)
		{
			OnMouseMoved?.Invoke(this, LocationOf(theEvent));
		}

		// Handlers run before the cursor is pushed, so a cursor they set is the one shown.
		public override void MouseEntered(NSEvent theEvent)
		{
			OnMouseEntered?.Invoke(this, LocationOf(theEvent));
			base.MouseEntered(theEvent);
		}

		public override void MouseExited(NSEvent theEvent)
		{
			base.MouseExited(theEvent);
			OnMouseExited?.Invoke(this, LocationOf(theEvent));
		}
	}
}
