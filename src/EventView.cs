/*
 * A view that forwards mouse, drag and magnify events to the CursorView held by the editor's
 * select-erase controller, and shows that view's cursor over its own bounds. The window and
 * cursorView references are filled in by a one-shot timer 0.1 seconds after construction. Until
 * then cursorView is null. Setting Hidden also sets the cursor view's visibility to the opposite
 * value.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace PhotoEraser.Mac
{
	[Register ("EventView")]
	public class EventView : NSView
	{
		NSTrackingArea _trackingArea;
		MainWindow mainWindow;
		CursorView cursorView;

		public EventView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public EventView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		[Export ("initWithFrame:")]
		public EventView (CGRect frameRect) : base (frameRect)
		{
			Initialize ();
		}
		public EventView()
		{
			Initialize ();
		}

		void Initialize ()
		{
			// Fires once on the current run loop; this.Window is read inside the callback rather
			// than during construction.
			NSTimer.CreateScheduledTimer (TimeSpan.FromSeconds (0.1), a=>{
				var appDelegate = (AppDelegate)NSApplication.SharedApplication.Delegate;
				mainWindow = (MainWindow)this.Window;
				cursorView = mainWindow._editorViewController.selectEraseView._internalSelectEraseController.cursorView;
			});
		}

		public override bool Hidden {
			set {
				// Before the timer fires, cursorView is null and only this view's own visibility
				// changes.
				if(cursorView!=null){
					cursorView.Hidden = !value;
				}
				base.Hidden = value;
			}
			get {
				return base.Hidden;
			}
		}

		/// <summary>
		/// Rebuilt whenever tracking is updated so the area matches the current bounds; the old
		/// area is removed first so areas do not pile up.
		/// </summary>
		public override void UpdateTrackingAreas ()
		{
			base.UpdateTrackingAreas ();
			if (_trackingArea != null) {
				RemoveTrackingArea (_trackingArea);
			}

			// ActiveInKeyWindow limits these events to when the window is key.
			_trackingArea = new NSTrackingArea (this.Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.ActiveInKeyWindow, this, null);

			this.AddTrackingArea (_trackingArea);
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			// The cursor rect is added on entry and removed on exit, so the custom cursor only
			// applies while the pointer is inside.
			this.AddCursorRect (this.Bounds,this.cursorView.Cursor);
			this.cursorView.MouseEntered (theEvent);
		}

		public override void MouseDragged (NSEvent theEvent)
		{
			this.cursorView.MouseDragged (theEvent);
		}


		public override void MouseMoved (NSEvent theEvent)
		{
			this.cursorView.MouseMoved (theEvent);
		}

		public override void MouseExited (NSEvent theEvent)
		{
			this.RemoveCursorRect (this.Bounds, this.cursorView.Cursor);
			this.cursorView.MouseExited (theEvent);
		}

		public override void MouseDown (NSEvent theEvent)
		{
			this.cursorView.MouseDown (theEvent);
		}

		public override void MouseUp (NSEvent theEvent)
		{
			this.cursorView.MouseUp (theEvent);
		}

		public override void MagnifyWithEvent (NSEvent theEvent)
		{
			// The rect is removed and re-added around the gesture so it uses whatever cursor
			// cursorView holds after handling it.
			this.RemoveCursorRect (this.Bounds, this.cursorView.Cursor);
			this.cursorView.MagnifyWithEvent (theEvent);
			this.AddCursorRect (this.Bounds, this.cursorView.Cursor);
		}
	}
}
