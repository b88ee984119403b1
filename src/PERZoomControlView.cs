/*
 * Draws the whole image held by the shared PERImageDrawingView, scaled to fit this view and
 * dimmed, with a clear white-outlined rectangle marking the region currently zoomed into. Dragging
 * that rectangle pans the editor's image. ImageRect sets the shared _scale field, and both
 * ZoomedRectInImageRect and MouseDragged read it, so ImageRect must run before them. DrawRect and
 * ZoomedRectInView both follow that order.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public class PERZoomControlView : NSView
	{
		CGContext _context;
		CGImage _image;
		NSTrackingArea tracking;
		bool _allowDragging;
		CGPoint _lastPoint;
		/// <summary>
		/// Image points to view points; written only by ImageRect.
		/// </summary>
		float _scale = 1.0f;

		public PERZoomControlView ()
		{
			Initialize ();
		}

		public PERZoomControlView (CGImage image)
		{
			Initialize ();
		}

		public PERZoomControlView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PERZoomControlView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		/// <summary>
		/// Every constructor runs this. The image is captured once here from the shared editor
		/// view.
		/// </summary>
		void Initialize ()
		{
			_image = PERImageDrawingView.sharedObject ().Image;
			WantsLayer = true;
			// Grayscale value 0.3 at full alpha, visible around the letterboxed image.
			Layer.BackgroundColor = new CGColor (0.3f, 1.0f);
			LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.OnSetNeedsDisplay;
		}

		public float ZoomScale { 
			// The editor's scale is read and passed through unchanged.
			get { return PERImageDrawingView.sharedObject ().ZoomScale; }
			set {
				PERImageDrawingView.sharedObject ().ZoomScale = value;
				// Records the value on the slider window too, so the two stay in step.
				ImageVisibilityPercentageWindow.lastUpdatedSliderValue = value;
				NeedsDisplay = true;
			}
		}

		public override void DrawRect (CGRect dirtyRect)
		{
			// The graphics context is fetched on every draw; the one of an earlier draw is stale.
			_context = NSGraphicsContext.CurrentContext.GraphicsPort;
			// Clears the dirty rect before drawing so the earlier composite does not show through
			// the translucent mask.
			_context.ClearRect (dirtyRect);
			CGRect rect = ImageRect ();

			_context.DrawImage (rect, ZoomMaskImage (rect));
		}

		CGImage ZoomMaskImage (CGRect rectToUpdate)
		{
			// The bitmap is the size of the fitted image rect. Zoomed-rect coordinates, which are
			// relative to the image rect, therefore line up with it directly.
			CGRect r = CGRect.FromLTRB (0, 0, rectToUpdate.Width, rectToUpdate.Height);
			using CGBitmapContext ctx = CGBitmapContextExtensions.CreateRgbaBitmapContext ((int)r.Width, (int)r.Height);
			ctx.ClearRect (r);
			ctx.DrawImage (r, _image);
			using CGBitmapContext maskCtx = CGBitmapContextExtensions.CreateRgbaBitmapContext ((int)r.Width, (int)r.Height);
			maskCtx.ClearRect (r);
			// Black at 30% alpha. The zoomed region is then cleared out of it, leaving only the
			// rest of the image dimmed.
			maskCtx.SetFillColor (0f, 0.3f);
			maskCtx.FillRect (r);
		
			int strokeWidth = 2;
			CGRect zoomedRect = ZoomedRectInImageRect ();

			// Shrinks the hole by the stroke width before stroking it.
			zoomedRect.Width -= strokeWidth;
			zoomedRect.Height -= strokeWidth;

			maskCtx.ClearRect (zoomedRect);

			maskCtx.MoveTo (zoomedRect.X, zoomedRect.Y);

			maskCtx.SetStrokeColor (NSColor.White.CGColor);
			maskCtx.StrokeRectWithWidth (zoomedRect, strokeWidth);

			ctx.DrawImage (r, maskCtx.ToImage ());

			return ctx.ToImage ();
		}

		/// Returns the image rect within the bounds of the PERZoomControlView
		public CGRect ImageRect ()
		{
			bool shouldScaleByWidth = false;
			bool shouldScaleByHeight = false;

			nfloat imgWidth = PERImageDrawingView.sharedObject ().ImageWidth;
			nfloat imgHeight = PERImageDrawingView.sharedObject ().ImageHeight;
			nfloat xDiff = (nfloat)Math.Abs (imgWidth - Frame.Width);
			nfloat yDiff = (nfloat)Math.Abs (imgHeight - Frame.Height);

			if (imgWidth > Frame.Width) {
				if (imgHeight > Frame.Height) {
					if (xDiff > yDiff) {
						shouldScaleByWidth = true;
					} else {
						shouldScaleByHeight = true;
					}
				} else {
					shouldScaleByWidth = true;
				}
			} else if (imgHeight > Frame.Height) {
				shouldScaleByHeight = true;
			} else if (xDiff < yDiff) {
				shouldScaleByWidth = true;
			} else {
				shouldScaleByHeight = true;
			}

			CGRect imageRect = CGRect.Empty;
			if (shouldScaleByWidth) {
				_scale = (float)(Frame.Width / imgWidth);
			} else if (shouldScaleByHeight) {
				_scale = (float)(Frame.Height / imgHeight);
			}
			imageRect.Width = imgWidth * _scale;
			imageRect.Height = imgHeight * _scale;
			imageRect.X = (Frame.Width - imageRect.Width) / 2;
			imageRect.Y = (Frame.Height - imageRect.Height) / 2;

			return imageRect;
		}

		/// Relative to top-left of the image rect
		CGRect ZoomedRectInImageRect ()
		{
			CGRect zoomRect = PERImageDrawingView.sharedObject ().ZoomedRectInImage;
			zoomRect.Width = zoomRect.Width * _scale;
			zoomRect.Height = zoomRect.Height * _scale;
			zoomRect.X = zoomRect.X * _scale;
			zoomRect.Y = zoomRect.Y * _scale;
			return zoomRect;
		}

		/// Relative to top-left of the self (NSView)
		CGRect ZoomedRectInView ()
		{
			CGRect imageRect = ImageRect ();
			CGRect zoomedRect = ZoomedRectInImageRect ();
			zoomedRect.X += imageRect.X;
			zoomedRect.Y += imageRect.Y;
			return zoomedRect;
		}

		public override void UpdateTrackingAreas ()
		{
			base.UpdateTrackingAreas ();
			// Removes the old area first so resizes do not pile up tracking areas.
			if (tracking != null) {
				RemoveTrackingArea (tracking);
			}
			tracking = new NSTrackingArea (Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveWhenFirstResponder, this, null);
			AddTrackingArea (tracking);
		}

		public override void MouseDown (NSEvent theEvent)
		{
			// A null view means the point is converted from window coordinates.
			CGPoint point = ConvertPointFromView (theEvent.LocationInWindow, null);
			_lastPoint = point;
			// Dragging is armed only when the press lands inside the zoomed rectangle.
			_allowDragging = ZoomedRectInView ().Contains (point);
		}

		public override void MouseDragged (NSEvent theEvent)
		{
			CGPoint location = ConvertPointFromView (theEvent.LocationInWindow, null);
			if (_allowDragging) {
				if (ImageRect ().Contains (location)) {
					// Dividing by _scale turns view movement into image movement. _scale was just
					// refreshed by the ImageRect call above.
					nfloat xShift = (location.X - _lastPoint.X) / _scale;
					nfloat yShift = (location.Y - _lastPoint.Y) / _scale;
					PERImageDrawingView.sharedObject ().ShiftImageOrigin (xShift, yShift);
					NeedsDisplay = true;
					// _lastPoint moves only when a shift is applied. Motion made outside the image
					// is therefore applied in one step when the pointer comes back inside.
					_lastPoint = location;
				}
			}
		}

		public override void MouseUp (NSEvent theEvent)
		{
			_allowDragging = false;
		}

		bool isPointInZoomedRect (CGPoint point)
		{
			return ZoomedRectInView ().Contains (point);
		}
	}
}
