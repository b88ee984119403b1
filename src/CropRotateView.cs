/*
 * Lets the user rotate the displayed image by dragging around the crop rectangle. Eight tracking
 * areas, two per quadrant, surround CropRect and push that quadrant's rotation cursor on enter and
 * pop it on exit. A mouse-down records the press point and the shared model's angle. Drags only
 * store the pointer and request a redraw. DrawRect turns the angle swept around the crop center
 * into a new DisplayingImageModel.Angle.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, and the
    /// initWithCoder: constructor lets a nib or storyboard create it.
    /// </summary>
    [Register("CropRotateView")]
    public class CropRotateView : NSView
    {
        public CropRotateView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CropRotateView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        [Export("initWithFrame:")]
        public CropRotateView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public CropRotateView()
        {
            Initialize();
        }

        private NSCursor _cursor;

        /// <summary>
        /// Setting it rebuilds this view's cursor rect and, once the view has a window, asks the
        /// window to apply the change; while Initialize runs the window is null, so only the rect
        /// is rebuilt.
        /// </summary>
        public NSCursor Cursor
        {
            get => this._cursor;
            set
            {
                this._cursor = value;
                this.ResetCursorRects();
                this.Window?.InvalidateCursorRectsForView(this);
            }
        }

        /// <summary>
        /// Keys shared by all four quadrant dictionaries; MouseEntered and MouseExited look the
        /// cursor up with this same _cursorkey.
        /// </summary>
        private NSString _cursorkey = new NSString("cursor");
        private NSString _areakey = new NSString("area");
        /// <summary>
        /// Model angle captured at mouse-down; each redraw during a drag adds the whole sweep since
        /// the press to this base, so repeated redraws give the same angle instead of accumulating.
        /// </summary>
        int _angle;
        /// <summary>
        /// True between mouse-down and mouse-up; DrawRect changes the angle only while it is set.
        /// </summary>
        bool _rotationTracking;
        CGPoint _trackPoint;

        CGRect _cropRect = CGRect.Empty;
        /// <summary>
        /// Setting it rebuilds the tracking areas so the cursor zones follow the crop; its vertical
        /// center is flipped against Bounds.Height before use.
        /// </summary>
        public CGRect CropRect
        {
            get => _cropRect;
            set
            {
                _cropRect = value;
                UpdateTrackingAreas();
            }
        }

        /// <summary>
        /// Each quadrant has an h and a v piece sharing one user-info dictionary; together the two
        /// pieces form an L-shaped band outside the crop rectangle.
        /// </summary>
        NSTrackingArea _trackingArea1h;
        NSTrackingArea _trackingArea1v;
        NSTrackingArea _trackingArea2h;
        NSTrackingArea _trackingArea2v;
        NSTrackingArea _trackingArea3h;
        NSTrackingArea _trackingArea3v;
        NSTrackingArea _trackingArea4h;
        NSTrackingArea _trackingArea4v;
        NSMutableDictionary _trackingArea1Info;
        NSMutableDictionary _trackingArea2Info;
        NSMutableDictionary _trackingArea3Info;
        NSMutableDictionary _trackingArea4Info;

        CGPoint _originPoint;

        /// <summary>
        /// Builds one dictionary per quadrant holding the cursor shown there and an area label;
        /// each one is handed to that quadrant's two tracking areas and comes back as the event's
        /// UserData, and MouseEntered casts its cursor value to NSCursor.
        /// </summary>
        void Initialize()
        {
            Cursor = NSCursor.ArrowCursor;

            _trackingArea1Info = new NSMutableDictionary();
            _trackingArea1Info.Add(_cursorkey, ImageResource.SharedInstance().CURSOR_ROTATE_DR_INV);
            _trackingArea1Info.Add(_areakey, new NSString("area 1"));

            _trackingArea2Info = new NSMutableDictionary();
            _trackingArea2Info.Add(_cursorkey, ImageResource.SharedInstance().CURSOR_ROTATE_DL_INV);
            _trackingArea2Info.Add(_areakey, new NSString("area 2"));

            _trackingArea3Info = new NSMutableDictionary();
            _trackingArea3Info.Add(_cursorkey, ImageResource.SharedInstance().CURSOR_ROTATE_DL);
            _trackingArea3Info.Add(_areakey, new NSString("area 3"));

            _trackingArea4Info = new NSMutableDictionary();
            _trackingArea4Info.Add(_cursorkey, ImageResource.SharedInstance().CURSOR_ROTATE_DR);
            _trackingArea4Info.Add(_areakey, new NSString("area 4"));
        }

        /// <summary>
        /// Only marks the view dirty; AppKit calls DrawRect later, and that is where the angle is
        /// updated.
        /// </summary>
        void Redraw()
        {
            this.NeedsDisplay = true;
        }

        public override void ViewDidMoveToSuperview()
        {
            base.ViewDidMoveToSuperview();
        }

        public override void ResetCursorRects()
        {
            base.ResetCursorRects();
            this.AddCursorRect(Bounds, Cursor);
        }

        public override void UpdateTrackingAreas()
        {
            base.UpdateTrackingAreas();

            // Old areas are removed first; otherwise every call, including each CropRect change,
            // would stack eight more areas on top of the previous ones.
            if (this._trackingArea1h != null)
            {
                this.RemoveTrackingArea(this._trackingArea1h);
            }
            if (this._trackingArea1v != null)
            {
                this.RemoveTrackingArea(this._trackingArea1v);
            }
            if (this._trackingArea2h != null)
            {
                this.RemoveTrackingArea(this._trackingArea2h);
            }
            if (this._trackingArea2v != null)
            {
                this.RemoveTrackingArea(this._trackingArea2v);
            }
            if (this._trackingArea3h != null)
            {
                this.RemoveTrackingArea(this._trackingArea3h);
            }
            if (this._trackingArea3v != null)
            {
                this.RemoveTrackingArea(this._trackingArea3v);
            }
            if (this._trackingArea4h != null)
            {
                this.RemoveTrackingArea(this._trackingArea4h);
            }
            if (this._trackingArea4v != null)
            {
                this.RemoveTrackingArea(this._trackingArea4v);
            }

            // Example: CropRect (100, 50, 200, 100) in a 400-high view gives midX 200 and midY 400
            // - 100 = 300, so rect becomes left 100, top 250, right 300, bottom 350.
            var midX = CropRect.GetMidX();
            var midY = Bounds.Height - CropRect.GetMidY();

            var rect = CGRect.FromLTRB(midX - CropRect.Width / 2, midY - CropRect.Height / 2, midX + CropRect.Width / 2, midY + CropRect.Height / 2);

            //this will create four area
            //   1 | 2
            //   - - -
            //   4 | 3
            this._trackingArea1h = new NSTrackingArea(CGRect.FromLTRB(Frame.Left, Frame.Top, midX, rect.Top),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea1Info);

            // Area 1's h piece spans from the frame's left edge to midX at y below the crop's top,
            // and this v piece spans from the left edge to the crop's left side between its top
            // and midY; in the example these are x up to 200 with y up to 250, and x up to 100
            // with y 250 to 300.
            this._trackingArea1v = new NSTrackingArea(CGRect.FromLTRB(Frame.Left, rect.Top, rect.Left, midY),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea1Info);

            AddTrackingArea(this._trackingArea1h);
            AddTrackingArea(this._trackingArea1v);

            this._trackingArea2h = new NSTrackingArea(CGRect.FromLTRB(midX, Frame.Top, Frame.Width, rect.Top),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea2Info);

            this._trackingArea2v = new NSTrackingArea(CGRect.FromLTRB(rect.Right, rect.Top, Frame.Width, midY),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea2Info);

            AddTrackingArea(this._trackingArea2h);
            AddTrackingArea(this._trackingArea2v);

            // Areas 3 and 4 cover the larger-y side, from the crop's bottom (or from midY for the
            // v pieces) to Frame.Bottom; area 3 takes the left half, and area 4, like area 2, the
            // right half.
            this._trackingArea3h = new NSTrackingArea(CGRect.FromLTRB(Frame.Left, rect.Bottom, midX, Frame.Bottom),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea3Info);

            this._trackingArea3v = new NSTrackingArea(CGRect.FromLTRB(Frame.Left, midY, rect.Left, rect.Bottom),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea3Info);
            AddTrackingArea(this._trackingArea3h);
            AddTrackingArea(this._trackingArea3v);

            this._trackingArea4h = new NSTrackingArea(CGRect.FromLTRB(midX, rect.Bottom, Frame.Right, Frame.Bottom),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea4Info);

            this._trackingArea4v = new NSTrackingArea(CGRect.FromLTRB(rect.Right, midY, Frame.Right, rect.Bottom),
                                                      NSTrackingAreaOptions.ActiveInKeyWindow | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved,
                                                      this,
                                                      _trackingArea4Info);

            AddTrackingArea(this._trackingArea4h);
            AddTrackingArea(this._trackingArea4v);
        }

        public override void MouseDragged(NSEvent dragEvent)
        {
            // A null view converts from window coordinates, so points are in this view's own
            // space, the space DrawRect measures the crop center in.
            CGPoint point = ConvertPointFromView(dragEvent.LocationInWindow, null);
            this._trackPoint = point;
            Redraw();
        }

        public override void MouseEntered(NSEvent theEvent)
        {
            // The tracking area's user-info dictionary arrives as UserData; its cursor is pushed
            // so it shows while the pointer stays in this quadrant.
            NSDictionary dict = Runtime.GetNSObject<NSDictionary>(theEvent.UserData);
            NSObject value;
            dict.TryGetValue(_cursorkey, out value);

            // Assigns the field directly, bypassing the Cursor setter, so the cursor rects are not
            // rebuilt.
            _cursor = (NSCursor)value;
            _cursor.Push();
        }

        public override void MouseExited(NSEvent theEvent)
        {
            NSDictionary dict = Runtime.GetNSObject<NSDictionary>(theEvent.UserData);
            NSObject value;
            dict.TryGetValue(_cursorkey, out value);

            _cursor = (NSCursor)value;
            _cursor.Pop();

        }

        public override void MouseDown(NSEvent theEvent)
        {
            CGPoint point = ConvertPointFromView(theEvent.LocationInWindow, null);
            // Both points start equal, so the first redraw of a drag sees a sweep of zero.
            this._trackPoint = this._originPoint = point;

            _angle = DisplayingImageModel.Instance.Angle;
            _rotationTracking = true;
        }

        public override void MouseUp(NSEvent theEvent)
        {
            CGPoint upPoint = ConvertPointFromView(theEvent.LocationInWindow, null);
            // Clearing the flag stops later redraws from changing the model angle, so the last
            // angle set during the drag remains.
            _rotationTracking = false;
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);
            if (_rotationTracking)
            {
                var midX = CropRect.GetMidX();
                var midY = Bounds.Height - CropRect.GetMidY();

                NSGraphicsContext.CurrentContext.CGContext.SetLineWidth(2);
                NSGraphicsContext.CurrentContext.CGContext.SetStrokeColor(NSColor.Black.CGColor);

                // Both points are shifted so the crop center is the origin, and atan2 gives each
                // direction; their difference, wrapped into [-π, π] and truncated to whole
                // degrees, is the sweep. Example: origin (100, 0) and track (0, 100) give 0 - π/2,
                // so degree is -90.
                var originPointSpace = new CGPoint(_originPoint.X - midX, _originPoint.Y - midY);
                var trackPointSpace = new CGPoint(_trackPoint.X - midX, _trackPoint.Y - midY);
                int degree = (int)(Math.IEEERemainder(Math.Atan2(originPointSpace.Y, originPointSpace.X) - Math.Atan2(trackPointSpace.Y, trackPointSpace.X), 2 * Math.PI) * 180 / Math.PI);

                // The angle is kept in the range [-180, 180] by the remainder of a full turn, so 190
                // becomes -170. Setting it fires AngleChanged, so the overlay recomputes its corners.
                DisplayingImageModel.Instance.Angle = (int)Math.IEEERemainder(_angle + degree, 360);
            }
        }
    }
}
