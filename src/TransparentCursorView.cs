/*
 * Shows its Cursor across its bounds in two ways: a cursor rect over Bounds, and one tracking area
 * over Bounds that pushes the cursor on mouse-enter and pops it on exit. Setting Cursor rebuilds
 * the cursor rect. The tracking area is replaced each time AppKit calls UpdateTrackingAreas.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    [Register("TransparentCursorView")]
    public class TransparentCursorView : NSView
    {
        public TransparentCursorView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public TransparentCursorView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        [Export("initWithFrame:")]
        public TransparentCursorView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public TransparentCursorView()
        {
            Initialize();
        }

        private NSCursor _cursor;

        public NSCursor Cursor
        {
            get => this._cursor;
            // Window is null while Initialize runs, so at that point only the cursor rect is
            // rebuilt.
            set
            {
                this._cursor = value;
                this.ResetCursorRects();
                this.Window?.InvalidateCursorRectsForView(this);
            }
        }

        private NSTrackingArea _trackingArea;

        void Initialize()
        {
            Cursor = NSCursor.ArrowCursor;
        }

        public override void ResetCursorRects()
        {
            base.ResetCursorRects();
            this.AddCursorRect(Bounds, Cursor);
        }

        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();

            // The old area is removed so that each update leaves exactly one.
            if (this._trackingArea != null)
            {
                this.RemoveTrackingArea(this._trackingArea);
            }
            // Passes no user info, because the enter and exit handlers read the _cursor field
            // instead of event data.
            this._trackingArea = new NSTrackingArea(Bounds,
                                                    NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                    this,
                                                    null);

            AddTrackingArea(this._trackingArea);
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            base.MouseEntered(theEvent);
            _cursor.Push();
        }

        public override void MouseExited(NSEvent theEvent)
        {
            base.MouseExited(theEvent);
            _cursor.Pop();
        }
    }
}
