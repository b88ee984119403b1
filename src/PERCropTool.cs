/*
 * A crop tool that keeps a crop rectangle, built from _origin and _cropSize in image coordinates.
 * It draws a dimmed overlay with a thirds grid into an RGBA bitmap that it exposes as MaskImage,
 * and it cuts that rectangle out of a source image. Setting ImageSize stores the image's ratio in
 * the option list and then sets AspectRatio. Setting AspectRatio rebuilds the bitmap and centres
 * the largest rectangle of that ratio. MouseDown picks dragging or resizing from where the press
 * lands. MouseDragged moves or resizes the rectangle, clamps it with adjustOriginAndCropSize and
 * redraws it with updateMask. Cursor uses the same hit tests for hover feedback.
 */
using System;
using AppKit;
using CoreGraphics;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public class PERCropTool : PERTool
	{
		#region Constants
		/// <summary>
		/// A sentinel compared against _aspectRatio. When it matches, resizing changes one
		/// dimension only instead of both proportionally.
		/// </summary>
		public const double FREE_ASPECT_RATIO = -1.0;
		#endregion

		#region Private Variables
		CGBitmapContext _maskcontext;
		/// <summary>
		/// The pixel buffer for _maskcontext, passed by ref so CreateRgbaBitmapContext can allocate
		/// or reuse it.
		/// </summary>
		byte[] _maskContextBitmapData;
		CGPoint _origin = CGPoint.Empty;
		CGSize _imageSize;
		CGSize _cropSize = CGSize.Empty;
		double _aspectRatio = 0f;
		/// <summary>
		/// CGPoint.Empty means no move in progress. A resize uses _lastPoint_ChangeFrameSize in the
		/// same way, and MouseDown sets at most one of the two.
		/// </summary>
		CGPoint _lastPoint_DragFrame = CGPoint.Empty;
		CGPoint _lastPoint_ChangeFrameSize = CGPoint.Empty;
		/// <summary>
		/// The hit tolerance in image points on each side of an edge, so an edge band is 4 points
		/// wide.
		/// </summary>
		int _edgeDelta = 2;
		#endregion

		#region Constructors

		public PERCropTool ()
		{
			CropOptionList = new PERCropOptionList ();
		}
		#endregion

		#region Public Properties

		public PERCropOptionList CropOptionList {
			get;
			set;
		}

		public CGSize ImageSize {
			get {
				return _imageSize;
			}
			// The order matters: the option list is updated first, so OriginalAspectRatio reads
			// the new image's ratio before the AspectRatio setter rebuilds the mask.
			set {
				_imageSize = value;

				// update original aspect ratio in the option list
				CropOptionList.setOriginalAspectRatio((int)_imageSize.Width, (int)_imageSize.Height);
				AspectRatio = CropOptionList.OriginalAspectRatio;
			}
		}

		public double AspectRatio {
			get {
				return _aspectRatio;
			}
			set {
				_aspectRatio = value;
				createMask ();
			}
		}
		#endregion

		#region Public Methods

		public CGImage CroppedImage (CGImage sourceImage, CGSize sourceImageSize)
		{
			// Without an image the crop size is empty, so null is returned.
			if (CGSize.Empty != _cropSize) {
				NSImage croppedImage = new NSImage (_cropSize);
				croppedImage.LockFocus ();
				NSImage sourceNSImage = new NSImage (sourceImage, sourceImageSize);
				var cropRect = CGRect.FromLTRB (_origin.X, _origin.Y, _origin.X + _cropSize.Width, _origin.Y + _cropSize.Height);
				// The source is drawn into a canvas of crop size, so the crop region lands at the
				// canvas origin.
				sourceNSImage.Draw (CGPoint.Empty, cropRect, NSCompositingOperation.Copy, 1);
				// Unlock focus
				croppedImage.UnlockFocus ();

				return croppedImage.CGImage;
			}
			return null;
		}

		public override void Reset ()
		{
		}

		#endregion

		#region Private Methods

		bool isPointInsideCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			// The comparisons are strict, so a point exactly on the border is not counted as
			// inside.
			return (point.X > cropRect.Left && point.X < cropRect.Right && point.Y > cropRect.Top && point.Y < cropRect.Bottom);
		}

		bool isPointOnCropRect (CGPoint point)
		{
			// MouseDown tests this before the inside test, so a press within _edgeDelta of an edge
			// resizes rather than moves.
			return isPointOnLeftEdgeOfCropRect (point) || isPointOnRightEdgeOfCropRect (point) || isPointOnTopEdgeOfCropRect (point) || isPointOnBottomEdgeOfCropRect (point);
		}

		bool isPointOnLeftEdgeOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			// A vertical band 2*_edgeDelta wide around the left edge, limited to the rectangle's
			// vertical span. The other edge tests mirror it.
			return (point.X >= cropRect.Left - _edgeDelta && point.X <= cropRect.Left + _edgeDelta && point.Y > cropRect.Top && point.Y < cropRect.Bottom);
		}

		bool isPointOnRightEdgeOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.X >= cropRect.Right - _edgeDelta && point.X <= cropRect.Right + _edgeDelta && point.Y > cropRect.Top && point.Y < cropRect.Bottom);
		}

		bool isPointOnBottomEdgeOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.Y >= cropRect.Bottom - _edgeDelta && point.Y <= cropRect.Bottom + _edgeDelta && point.X > cropRect.Left && point.X < cropRect.Right);
		}

		bool isPointOnTopEdgeOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.Y >= cropRect.Top - _edgeDelta && point.Y <= cropRect.Top + _edgeDelta && point.X > cropRect.Left && point.X < cropRect.Right);
		}

		bool isLeftTopCornerOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			// A square of side _edgeDelta just inside the corner. The other three corner tests
			// mirror it.
			return (point.X >= cropRect.Left && point.X < cropRect.Left + _edgeDelta && point.Y >= cropRect.Top && point.Y <= cropRect.Top + _edgeDelta);
		}

		bool isLeftBottomCornerOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.X >= cropRect.Left && point.X < cropRect.Left + _edgeDelta && point.Y <= cropRect.Bottom && point.Y >= cropRect.Bottom - _edgeDelta);
		}

		bool isRightTopCornerOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.X <= cropRect.Right && point.X > cropRect.Right - _edgeDelta && point.Y >= cropRect.Top && point.Y <= cropRect.Top + _edgeDelta);
		}

		bool isRightBottomCornerOfCropRect (CGPoint point)
		{
			CGRect cropRect = this.cropRect ();
			return (point.X <= cropRect.Right && point.X > cropRect.Right - _edgeDelta && point.Y <= cropRect.Bottom && point.Y >= cropRect.Bottom - _edgeDelta);
		}

		CGRect cropRect ()
		{
			return CGRect.FromLTRB (_origin.X, _origin.Y, _origin.X + _cropSize.Width, _origin.Y + _cropSize.Height);
		}

		/// <summary>
		/// The origin is pulled back into the image first, then an oversize width or height is cut
		/// to the image size. The other side is rescaled unless the ratio is free. Example: for a
		/// 100x80 image at ratio 2, a width of 120 becomes 100 and the height becomes 50.
		/// </summary>
		void adjustOriginAndCropSize ()
		{
			if (_origin.X < 0) {
				_origin.X = 0;
			}
			if (_origin.Y < 0) {
				_origin.Y = 0;
			}
			if (_origin.X + _cropSize.Width > _imageSize.Width) {
				_origin.X = (nfloat)Math.Max (0, _imageSize.Width - _cropSize.Width);
			}
			if (_origin.Y + _cropSize.Height > _imageSize.Height) {
				_origin.Y = (nfloat)Math.Max (0, _imageSize.Height - _cropSize.Height);
			}
			if (_cropSize.Width > _imageSize.Width) {
				_cropSize.Width = _imageSize.Width;
				if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO)
					_cropSize.Height = (nfloat)((double)_cropSize.Width / _aspectRatio);
			} 
			if (_cropSize.Height > _imageSize.Height) {
				_cropSize.Height = _imageSize.Height;
				if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO)
					_cropSize.Width = (nfloat)((double)_cropSize.Height * _aspectRatio);
			}
		}

		void createMask ()
		{
			float w = 0.0f;
			float h = 0.0f;
			// With no image, the mask and the rectangle are zeroed, so MaskImage and CroppedImage
			// return null.
			if (ImageSize.Width == 0 && ImageSize.Height == 0) {
				_maskcontext = null;
				_origin.X = _origin.Y = 0;
				_cropSize.Width = 0;
				_cropSize.Height = 0;
				return;
			} else {
				w = (float)_imageSize.Width;
				h = (float)_imageSize.Height;
				_maskcontext = CGBitmapContextExtensions.CreateRgbaBitmapContext ((int)w, (int)h, ref _maskContextBitmapData);
			}

			_maskcontext.ClearRect(CGRect.FromLTRB (0, 0, w, h));

			double aspectRatio = _aspectRatio;

			// The free ratio starts from the image's own ratio.
			if (_aspectRatio == FREE_ASPECT_RATIO) {
				aspectRatio = _imageSize.Width / _imageSize.Height;
			}
			// fitWidth is the height the crop would need if it spanned the full width. For a
			// 400x300 image at ratio 1 it is 400, which is at least 300, so the crop is
			// height-limited at 300x300 with origin (50,0). At ratio 2 it is 200, giving 400x200
			// with origin (0,50).
			double fitWidth = _imageSize.Width / aspectRatio;
			double fitHeight = _imageSize.Height / 1;

			if (fitWidth < fitHeight) {
				_cropSize.Width = _imageSize.Width;
				_cropSize.Height = (nfloat)((double)_imageSize.Width / aspectRatio);
			} else {
				_cropSize.Width = (nfloat)((double)_imageSize.Height * aspectRatio);
				_cropSize.Height = _imageSize.Height;
			}

			_origin.X = (_imageSize.Width - _cropSize.Width) / 2.0f;
			_origin.Y = (_imageSize.Height - _cropSize.Height) / 2.0f;
			updateMask ();	// draw
		}

		void updateMask ()
		{
			if (_maskcontext == null)
				return;

			float w = (float)_imageSize.Width;
			float h = (float)_imageSize.Height;

			var mainRect = CGRect.FromLTRB (0, 0, w, h);
			// The whole image is filled with 50% black, then the crop rectangle is cleared so the
			// image shows through only there.
			_maskcontext.ClearRect(mainRect);
			_maskcontext.SetFillColor(NSColor.FromRgba(0, 0, 0, 0.5f).CGColor);
			_maskcontext.FillRect(mainRect);

			var cRect = cropRect();
			_maskcontext.ClearRect(cRect);

			_maskcontext.SetStrokeColor(NSColor.White.CGColor);
            _maskcontext.MoveTo(cRect.X, cRect.Y);
            _maskcontext.StrokeRectWithWidth(cRect, 4.0f);

			var d = 2.0f;
			// Each of the two stroked rectangles spans the middle third in one direction, so
			// together they draw the two inner vertical and two inner horizontal grid lines.
			var w1 = cRect.Width / 3.0f;
			var h1 = cRect.Height / 3.0f;
			_maskcontext.StrokeRectWithWidth(CGRect.FromLTRB(cRect.X + w1, cRect.Y, cRect.X + 2 * w1, cRect.Y + cRect.Height), d);
			_maskcontext.StrokeRectWithWidth(CGRect.FromLTRB(cRect.X , cRect.Y + h1, cRect.X + cRect.Width, cRect.Y + 2 * h1), d);
		}
		#endregion

		#region Public Methods from parent
		public override CGImage MaskImage 
		{
			get 
			{
				if (_maskcontext == null) 
					return null;
				// A new snapshot of the bitmap is taken on each read.
				return _maskcontext.ToImage ();
			}
		}

		public override void MouseDown (CGPoint point)
		{
			// Both anchors are cleared first, so a press outside the rectangle starts neither a
			// move nor a resize.
			_lastPoint_DragFrame = CGPoint.Empty;
			_lastPoint_ChangeFrameSize = CGPoint.Empty;

			if (isPointOnCropRect (point)) {
				_lastPoint_ChangeFrameSize = point;
			} else if (isPointInsideCropRect (point)) {
				_lastPoint_DragFrame = point;
			}
		}

		public override void MouseDragged (CGPoint point)
		{
			// The origin follows the pointer delta. For example, a last point of (10,10) and a new
			// point of (15,12) shift the origin by (+5,+2).
			if (_lastPoint_DragFrame != CGPoint.Empty) {
				_origin.X -= (_lastPoint_DragFrame.X - point.X);
				_origin.Y -= (_lastPoint_DragFrame.Y - point.Y);
				_lastPoint_DragFrame = point;
				adjustOriginAndCropSize ();
				updateMask ();
			}

			if (_lastPoint_ChangeFrameSize != CGPoint.Empty) {
				// The edge is found from the previous point against the current rectangle, before
				// this step changes it.
				if (isPointOnLeftEdgeOfCropRect (_lastPoint_ChangeFrameSize)) {
					// A positive delta moves the left edge right and shrinks the rectangle. The
					// Min cap keeps the width at 1 or more, and the origin moves with the edge.
					// With a fixed ratio the height scales by the same factor.
					var deltaWidth = (nfloat)Math.Min (point.X - _lastPoint_ChangeFrameSize.X, _cropSize.Width - 1);
					var newWidth = _cropSize.Width - deltaWidth;
					var newHeight = newWidth * _cropSize.Height / _cropSize.Width;
					_origin.X += deltaWidth;
					_cropSize.Width = newWidth;
					if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO) {
						_cropSize.Height = newHeight;
					}
				}
				if (isPointOnRightEdgeOfCropRect (_lastPoint_ChangeFrameSize)) {
					// The sign is reversed for the right edge. For example, a move from x 100 to
					// 110 gives a delta of -10, so the width grows by 10 and the origin stays.
					var deltaWidth = (nfloat)Math.Min (_lastPoint_ChangeFrameSize.X - point.X, _cropSize.Width - 1);
					var newWidth = _cropSize.Width - deltaWidth;
					var newHeight = newWidth * _cropSize.Height / _cropSize.Width;
					_cropSize.Width = newWidth;
					if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO) {
						_cropSize.Height = newHeight;
					}
				}
				if (isPointOnTopEdgeOfCropRect (_lastPoint_ChangeFrameSize)) {
					// The vertical counterpart of the left-edge case: the origin's Y shifts by the
					// delta, and the height shrinks or grows accordingly.
					nfloat deltaHeight = (nfloat)Math.Min (point.Y - _lastPoint_ChangeFrameSize.Y, _cropSize.Height - 1);
					nfloat newHeight = _cropSize.Height - deltaHeight;
					nfloat newWidth = newHeight * _cropSize.Width / _cropSize.Height;
					_origin.Y += deltaHeight;
					_cropSize.Height = newHeight;
					if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO) {
						_cropSize.Width = newWidth;
					}
				}
				if (isPointOnBottomEdgeOfCropRect (_lastPoint_ChangeFrameSize)) {
					nfloat deltaHeight = (nfloat)Math.Min (_lastPoint_ChangeFrameSize.Y - point.Y, _cropSize.Height - 1);
					nfloat newHeight = _cropSize.Height - deltaHeight;
					nfloat newWidth = newHeight * _cropSize.Width / _cropSize.Height;
					_cropSize.Height = newHeight;
					if (_aspectRatio != PERCropTool.FREE_ASPECT_RATIO) {
						_cropSize.Width = newWidth;
					}
				}

				// The anchor advances each step, so the deltas stay incremental rather than
				// measured from the first press.
				_lastPoint_ChangeFrameSize = point;
				adjustOriginAndCropSize ();
				updateMask ();
			}
		}

		public override void MouseUp (CGPoint point)
		{
			//don't need to do anything
		}

		public override NSCursor Cursor (CGPoint point, float zoomScale)
		{
			NSCursor cursor = NSCursor.ArrowCursor;

			// Later checks override earlier ones, so edges win over the interior, and top/bottom
			// win where the bands meet.
			if (isPointInsideCropRect (point)) {
				cursor = NSCursor.PointingHandCursor;
			}
			if (isPointOnLeftEdgeOfCropRect (point) || isPointOnRightEdgeOfCropRect (point)) {
				cursor = NSCursor.ResizeLeftRightCursor;
			}
			if (isPointOnTopEdgeOfCropRect (point) || isPointOnBottomEdgeOfCropRect (point)) {
				cursor = NSCursor.ResizeUpDownCursor;
			}
			return cursor;
		}
		#endregion
	}
}
