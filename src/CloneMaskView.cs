/*
 * Draws a clone-stamp tool over an image and applies the painted strokes to it. The host forwards
 * mouse events to the Catched methods in view coordinates. Each method converts them to image
 * pixels with ScaleToImageSize, since ContextScale is image width divided by view width. First a
 * mouse-up in origin-setting mode stores the source point. Each later stroke copies feathered,
 * oval patches of the image, taken from the source shifted by how far the mouse moved, into
 * _overlayImage. Mouse-up merges that overlay into Image after saving an undo entry. DrawRect
 * paints the image, the overlays and the guide rings on each redraw that Redraw requests.
 */
using System;
using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	[Register("CloneMaskView")]
	public class CloneMaskView : NSView
	{

		/// <summary>
		/// Clone source as a fraction of image width and height, so it can be mapped onto a new
		/// image of another size.
		/// </summary>
		CGPoint? _cloneOriginPointRelative = null;
		/// <summary>
		/// Clone source in image pixels, set by the mouse-up that ends origin setting.
		/// </summary>
		CGPoint? _cloneOriginPoint = null;
		/// <summary>
		/// Source point that the current stroke samples from: the source plus the offset of the
		/// mouse from _firstPoint.
		/// </summary>
		CGPoint? _currentCloneOriginPoint = null;
		/// <summary>
		/// Same offset rule as _currentCloneOriginPoint, but also kept current during plain mouse
		/// moves, and used to draw the moving source ring.
		/// </summary>
		CGPoint? _currentRelativeCloneOriginPoint = null;
		/// <summary>
		/// Brush diameter in image pixels; drawing code divides it by ContextScale to get view
		/// points.
		/// </summary>
		CGSize _cloneOriginOvalSize = new CGSize(24f, 24f);
		NSImage _image;
		bool isFromImageReset;
		float _feather;
		bool _isAligned;
		int _brushSize;
		bool _originSetting;
		NSImage _overlayImage;
		NSImage _cursorOverlayImage;
		/// <summary>
		/// Image-space point the offset is measured from; CGPoint.Empty means no stroke has started
		/// since the source was set.
		/// </summary>
		CGPoint _firstPoint;
		nfloat _contextScale = 1f;
		bool _isCursorUp = true;
		/// <summary>
		/// Cursor position in view coordinates; Empty skips the cursor ring, and far negative
		/// values keep it off-view.
		/// </summary>
		CGPoint _currentPoint = CGPoint.Empty;
		/// <summary>
		/// True until the first stroke after a new source; in aligned mode it decides whether
		/// _firstPoint is reset, and it enables the cursor preview patch.
		/// </summary>
		bool _isFirstPointClicked = false;
		bool _shouldChangeMouseImage = true;
		bool isMouseExited = true;

		public CloneMaskView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public CloneMaskView(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public CloneMaskView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		public CloneMaskView()
		{
			Initialize();
		}

		void Initialize()
		{
		}

		public override void SetFrameSize(CGSize newSize)
		{
			base.SetFrameSize(newSize);
			// E.g. a 1600-pixel-wide image in an 800-point-wide view gives 2.
			ContextScale = (Image?.Size.Width ?? 0f) / Bounds.Width;
		}

		public CloneInternalViewController Controller { get; set; }
		public NSImage Image
		{
			get { return _image; }
			set
			{
				if (value != null)
				{
					// Keeps its own image built from a clone of the CGImage, so merges paint into
					// this view's copy.
					_image = new NSImage(value.CGImage.Clone(), value.Size);
					ContextScale = (Image?.Size.Width ?? 0f) / Bounds.Width;
					if (_cloneOriginPointRelative != null)
					{
						// E.g. relative (0.25, 0.5) on an 800x600 image gives (200, 300).
						_cloneOriginPoint = new CGPoint(_cloneOriginPointRelative.Value.X * _image.Size.Width, _cloneOriginPointRelative.Value.Y * _image.Size.Height);
						// Set so ResetOriginPoint leaves the moving source ring where it is while
						// the image is being replaced.
						isFromImageReset = true;
						ResetOriginPoint(_cloneOriginPoint.Value);
						_cursorOverlayImage = new NSImage(Image?.Size ?? new CGSize(1, 1));
					}
				}
				else
				{
					_image = null;
				}
				// Any painted but unmerged overlay belongs to the old image, so it is dropped.
				_overlayImage = null;
			}
		}

		public float Feather
		{
			get
			{
				return _feather;
			}
			set
			{
				// Stored as a fraction, e.g. 50 becomes 0.5, and passed as-is to the Feather image
				// call.
				_feather = value / 100;
				ResetFeather();
				_isCursorUp = true;
				ResetCursor();
			}
		}

		public bool IsAligned
		{
			get
			{
				return _isAligned;
			}
			set
			{
				_isAligned = value;
				Redraw();
			}
		}

		public int BrushSize
		{
			get
			{
				return _brushSize;
			}
			set
			{
				_brushSize = value;
				ResetFeather();
				ResetBrush();
			}
		}

		public bool OriginSetting
		{
			get
			{
				return _originSetting;
			}
			set
			{
				// Entering or leaving origin setting clears the stroke offset and cursor, so the
				// next stroke measures from a fresh _firstPoint.
				_originSetting = value;
				_isCursorUp = true;
				_currentRelativeCloneOriginPoint = null;
				_currentPoint = CGPoint.Empty;
				_firstPoint = CGPoint.Empty;
				ResetCursor();
			}
		}

		public nfloat ContextScale
		{
			get
			{
				return _contextScale;
			}
			set
			{
				_contextScale = value;
				_isCursorUp = true;
				ResetCursor();
			}
		}
		/// <summary>
		/// Brush diameter in view points, e.g. brush 40 at ContextScale 2 gives 20.
		/// </summary>
		public nfloat CurrentBrushSize { get { return _cloneOriginOvalSize.Width / ContextScale; }}

		public void Clear()
		{
			Image = null;
			_cloneOriginPoint = null;
			_firstPoint = CGPoint.Empty;
			// Puts the view back in its first state: no image, no source, and waiting for a new
			// source point; the brush keeps its size. The current point is moved far off-view so
			// no cursor ring is drawn.
			_isFirstPointClicked = true;
			_cloneOriginOvalSize = new CGSize(BrushSize, BrushSize);
			_currentCloneOriginPoint = null;
			_currentRelativeCloneOriginPoint = null;
			_cloneOriginPointRelative = null;
			OriginSetting = true;
			_currentPoint = new CGPoint(-2000f, -2000f);
			ResetOverlay();
			Redraw();
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);
			// Drawing code here.
			Image?.Draw(Bounds);
			// Ring size in view points; positions below are likewise divided by ContextScale.
			var size = new CGSize(_cloneOriginOvalSize.Width / ContextScale, _cloneOriginOvalSize.Height / ContextScale);
			if (_cloneOriginPoint.HasValue && _cloneOriginPoint.HasValue)
			{
				// Non-aligned mode shows the fixed source ring only while the button is up.
				// Aligned mode shows it only until the first stroke sets the offset.
				if (!_isAligned)
				{
					if (_isCursorUp)
					{
						NSColor.White.SetStroke();
						var ovalPath = new NSBezierPath { LineWidth = 2 };
						ovalPath.AppendPathWithOvalInRect(new CGRect(new CGPoint((_cloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2) / ContextScale, (_cloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2) / ContextScale), size));
						ovalPath.Stroke();
					}
				}
				else
				{
					if (_isFirstPointClicked)
					{
						NSColor.White.SetStroke();
						var ovalPath = new NSBezierPath { LineWidth = 2 };
						ovalPath.AppendPathWithOvalInRect(new CGRect(new CGPoint((_cloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2) / ContextScale, (_cloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2) / ContextScale), size));
						ovalPath.Stroke();
					}
				}
			}
			// Overlays and moving rings are drawn only while the pointer is inside the view.
			if (!isMouseExited)
			{
				// The unmerged stroke is drawn over the image, so it shows before mouse-up merges
				// it.
				_overlayImage?.Draw(Bounds);
				_cursorOverlayImage?.Draw(Bounds);
				if (_currentRelativeCloneOriginPoint.HasValue && _currentRelativeCloneOriginPoint.HasValue)
				{
					if (!_originSetting)
					{
						if (!_isAligned)
						{
							if (!_isCursorUp)
							{
								var ovalPath = new NSBezierPath();
								NSColor.White.SetStroke();
								ovalPath.LineWidth = 2;
								ovalPath.AppendPathWithOvalInRect(new CGRect(new CGPoint((_currentRelativeCloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2) / ContextScale, (_currentRelativeCloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2) / ContextScale), size));
								ovalPath.Stroke();
							}
						}
						else
						{
							// Aligned mode always shows the moving source ring: solid while the
							// button is up, faint and thin while painting.
							var ovalPath = new NSBezierPath();
							if (_isCursorUp)
							{
								NSColor.White.SetStroke();
								ovalPath.LineWidth = 2;
							}
							else
							{
								NSColor.White.ColorWithAlphaComponent(0.5f).SetStroke();
								ovalPath.LineWidth = 1;
							}
							ovalPath.AppendPathWithOvalInRect(new CGRect(new CGPoint((_currentRelativeCloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2) / ContextScale, (_currentRelativeCloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2) / ContextScale), size));
							ovalPath.Stroke();
						}
					}
				}

				if (_currentPoint != CGPoint.Empty)
				{
					// Called here because it strokes into the graphics context DrawRect is using.
					RedrawCursor();
				}
			}
		}

		void ResetBrush()
		{
			// Brush size is in image pixels, matching how UpdateOverlay samples the image.
			_cloneOriginOvalSize = new CGSize(BrushSize, BrushSize);
			Redraw();
			_isCursorUp = true;
			ResetCursor();
		}

		void ResetFeather()
		{
		}

		void ResetOriginPoint(CGPoint defaultPoint)
		{
			// An existing source is kept; the given point is used only when no source is set yet.
			_cloneOriginPoint = _cloneOriginPoint ?? defaultPoint;
			_currentCloneOriginPoint = _cloneOriginPoint;
			// The moving source ring snaps back to the source only when the button is up and this
			// is not an image swap.
			if (_isCursorUp && !isFromImageReset)
			{
				_currentRelativeCloneOriginPoint = _cloneOriginPoint;
			}
			ResetCursor();
		}

		void ResetOverlay()
		{
			// Blank transparent canvas the size of the image, or 1x1 without one; strokes are
			// painted into it until merged.
			_overlayImage = new NSImage(Image?.Size ?? new CGSize(1, 1));
		}

		void ResetCursorOverlay()
		{
			_cursorOverlayImage = new NSImage(Image?.Size ?? new CGSize(1, 1));
		}

		void UpdateOverlay(CGPoint point)
		{
			// Builds one brush dab: the oval of the image around the current source is clipped
			// out, feathered, then placed centred on the point.
			var drawingRect = new CGRect(CGPoint.Empty, _cloneOriginOvalSize);
			var clippedImage = new NSImage(_cloneOriginOvalSize);
			clippedImage.LockFocus();
			NSGraphicsContext.CurrentContext.CGContext.InterpolationQuality = CGInterpolationQuality.High;
			var path = new NSBezierPath();
			path.AppendPathWithOvalInRect(drawingRect);
			path.WindingRule = NSWindingRule.EvenOdd;
			path.AddClip();
			// Source rectangle is the brush-sized square centred on _currentCloneOriginPoint, in
			// image pixels.
			Image.Draw(drawingRect, new CGRect(new CGPoint(_currentCloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2, _currentCloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2), _cloneOriginOvalSize), NSCompositingOperation.SourceOver, 1f);
			clippedImage.UnlockFocus();
			var featheredCGImage = clippedImage.CGImage?.Feather(Feather);
			if (featheredCGImage != null && _overlayImage != null)
			{
				var feathered = new NSImage(featheredCGImage, new CGSize(featheredCGImage.Width, featheredCGImage.Height));
				_overlayImage.LockFocus();
				// DestinationOver puts the new dab behind what the overlay already holds, so
				// earlier dabs in the stroke stay on top.
				feathered.Draw(new CGRect(new CGPoint(point.X - _cloneOriginOvalSize.Width / 2, point.Y - _cloneOriginOvalSize.Height / 2), _cloneOriginOvalSize), drawingRect, NSCompositingOperation.DestinationOver, 1f);
				_overlayImage.UnlockFocus();
			}
		}

		void UpdateCursorOverlay(CGPoint point)
		{
			var drawingRect = new CGRect(CGPoint.Empty, _cloneOriginOvalSize);
			// The preview patch is drawn only while the button is up and no stroke has used the
			// current source yet.
			if (_isCursorUp && _isFirstPointClicked)
			{
				var clippedImage = new NSImage(_cloneOriginOvalSize);
				clippedImage.LockFocus();
				NSGraphicsContext.CurrentContext.CGContext.InterpolationQuality = CGInterpolationQuality.High;
				NSColor.White.SetStroke();
				var path = new NSBezierPath();
				path.AppendPathWithOvalInRect(drawingRect);
				path.WindingRule = NSWindingRule.EvenOdd;
				path.AddClip();
				Image.Draw(drawingRect, new CGRect(new CGPoint(_currentCloneOriginPoint.Value.X - _cloneOriginOvalSize.Width / 2, _currentCloneOriginPoint.Value.Y - _cloneOriginOvalSize.Height / 2), _cloneOriginOvalSize), NSCompositingOperation.SourceOver, 1f);
				clippedImage.UnlockFocus();
				var featheredCGImage = clippedImage.CGImage?.Feather(Feather);
				if (featheredCGImage != null && _cursorOverlayImage != null)
				{
					var feathered = new NSImage(featheredCGImage, new CGSize(featheredCGImage.Width, featheredCGImage.Height));
					_cursorOverlayImage.LockFocus();
					feathered.Draw(new CGRect(new CGPoint(point.X - _cloneOriginOvalSize.Width / 2, point.Y - _cloneOriginOvalSize.Height / 2), _cloneOriginOvalSize), drawingRect, NSCompositingOperation.DestinationOver, 1f);
					_cursorOverlayImage.UnlockFocus();
				}
			}
			// The cursor ring is stroked straight into the current context at the view-space
			// cursor position, 2 points smaller than the brush.
			var cursorSize = new CGSize(_cloneOriginOvalSize.Width / ContextScale, _cloneOriginOvalSize.Height / ContextScale);
			var cursorRect = new CGRect(_currentPoint, cursorSize);
			NSColor.White.SetStroke();
			var ovalPath = new NSBezierPath { LineWidth = 2 };
			ovalPath.AppendPathWithOvalInRect(new CGRect(cursorRect.X - cursorRect.Width / 2, cursorRect.Y - cursorRect.Height / 2, cursorRect.Width - 2, cursorRect.Height - 2));
			ovalPath.Stroke();
		}

		void ResetCursor()
		{
			Redraw();
		}

		void RedrawCursor()
		{
			if (Controller != null)
			{
				// While choosing a source, only a plain ring follows the pointer; otherwise the
				// cursor overlay is rebuilt from scratch each draw.
				if (OriginSetting)
				{
					var cursorSize = new CGSize(_cloneOriginOvalSize.Width / ContextScale, _cloneOriginOvalSize.Height / ContextScale);
					var cursorRect = new CGRect(_currentPoint, cursorSize);
					NSColor.White.SetStroke();
					var ovalPath = new NSBezierPath { LineWidth = 2 };
					ovalPath.AppendPathWithOvalInRect(new CGRect(cursorRect.X - cursorRect.Width / 2, cursorRect.Y - cursorRect.Height / 2, cursorRect.Width - 2, cursorRect.Height - 2));
					ovalPath.Stroke();
				}
				else
				{
					if (_currentCloneOriginPoint != null)
					{
						ResetCursorOverlay();
						var scaledPoint = ScaleToImageSize(_currentPoint);
						UpdateCursorOverlay(scaledPoint);
					}
				}
			}
		}

		CGPoint ScaleToImageSize(CGPoint point)
		{
			var bounds = Bounds;
			// Falls back to ratio 1 without an image, e.g. a 1000-wide image in a 500-wide view
			// doubles (100, 40) to (200, 80).
			var ratio = (Image?.Size.Width ?? 1) / bounds.Width;
			point.X *= ratio;
			point.Y *= ratio;
			return point;
		}

		void UpdateCurrentOrigin(CGPoint point)
		{
			// E.g. source (300, 200), _firstPoint (100, 100), point (120, 90) gives (320, 190).
			var translatedX = point.X - _firstPoint.X + _cloneOriginPoint.Value.X;
			var translatedY = point.Y - _firstPoint.Y + _cloneOriginPoint.Value.Y;
			_currentCloneOriginPoint = new CGPoint(translatedX, translatedY);
		}

		void UpdateRelativeCurrentOrigin(CGPoint point)
		{
			if (_cloneOriginPoint != null && _cloneOriginPoint != null)
			{
				var translatedX = point.X - _firstPoint.X + _cloneOriginPoint.Value.X;
				var translatedY = point.Y - _firstPoint.Y + _cloneOriginPoint.Value.Y;
				_currentRelativeCloneOriginPoint = new CGPoint(translatedX, translatedY);
			}
		}

		public void MouseDownCatched(CGPoint point)
		{
			isMouseExited = false;
			if (!OriginSetting)
			{
				// In painting mode a press starts a stroke: fresh overlays, a possible new
				// _firstPoint, and an immediate first dab.
				point = ScaleToImageSize(point);
				ResetOriginPoint(point);
				_isCursorUp = false;
				ResetOverlay();
				ResetCursorOverlay();
				// Non-aligned strokes each restart at the source. Aligned mode sets _firstPoint
				// once per source, so the offset carries over between strokes.
				if (!_isAligned)
				{
					_firstPoint = point;
				}
				else
				{
					if (_isFirstPointClicked)
					{
						_firstPoint = point;
						_isFirstPointClicked = false;
					}
				}
				UpdateCurrentOrigin(point);
				UpdateRelativeCurrentOrigin(point);
				UpdateOverlay(point);
				Redraw();
			}
			_isCursorUp = false;
			ResetCursor();
		}

		public void MouseUpCatched(CGPoint point)
		{
			isMouseExited = false;
			point = ScaleToImageSize(point);
			if (!OriginSetting)
			{
				// The finished stroke is merged before the notification tells listeners the image
				// changed.
				MergeBackgroundAndOverlay();
				ResetOriginPoint(point);
				_isCursorUp = true;
				NSNotificationCenter.DefaultCenter.PostNotificationName(PEREditorScreenController.kImageShouldCloneNotification, null);
			}
			else
			{
				_cloneOriginPoint = point;
				// E.g. point (200, 300) on an 800x600 image gives (0.25, 0.5).
				_cloneOriginPointRelative = new CGPoint(point.X / (Image?.Size.Width ?? 1f), point.Y / (Image?.Size.Height ?? 1f));
				_isCursorUp = true;
				isFromImageReset = false;
				ResetOriginPoint(point);
				// Must come before _isFirstPointClicked is set, because the OriginSetting setter
				// clears _firstPoint, and the next press needs that flag set to record a new one.
				OriginSetting = false;
				_isFirstPointClicked = true;
			}
		}

		public void MouseDragCatched(CGPoint point)
		{
			isMouseExited = false;
			// Stored in view coordinates before scaling, because the cursor ring is drawn in view
			// space.
			_currentPoint = point;
			if (!OriginSetting)
			{
				point = ScaleToImageSize(point);
				UpdateCurrentOrigin(point);
				UpdateRelativeCurrentOrigin(point);
				UpdateOverlay(point);
				Redraw();
				_isCursorUp = false;
				ResetCursor();
				ResetCursorOverlay();
			}
		}

		public void MouseMoveCatched(CGPoint point)
		{
			isMouseExited = false;
			_currentPoint = point;
			// Only after a stroke has set _firstPoint does hovering move the source ring with the
			// pointer.
			if (!_firstPoint.IsEmpty)
			{
				UpdateRelativeCurrentOrigin(ScaleToImageSize(point));
			}
			ResetCursor();
			if (Controller != null && _shouldChangeMouseImage)
			{
				// Cursor image side is brush size times ContextScale times the controller zoom, at
				// least 30 points, with the hotspot at its centre.
				var cursorRectSize = (nfloat)BrushSize * ContextScale * (nfloat)Controller.Zoom;
				var size = new CGSize(Math.Max(cursorRectSize, 30f), Math.Max(cursorRectSize, 30f));
				var cursorImageCenter = new CGPoint(size.Width / 2, size.Height / 2);
				var cursorImage = new NSImage(size);
				cursorImage.LockFocus();
				// Stroke colour has zero alpha, so the crosshair lines leave the cursor image
				// transparent and only the view's own ring marks the brush.
				NSColor.White.ColorWithAlphaComponent(0).SetStroke();
				var ovalPath = new NSBezierPath();
				ovalPath.MoveTo(new CGPoint(cursorImageCenter.X, cursorImageCenter.Y + 10));
				ovalPath.LineTo(new CGPoint(cursorImageCenter.X, cursorImageCenter.Y - 10));
				ovalPath.Stroke();
				ovalPath.MoveTo(new CGPoint(cursorImageCenter.X - 10, cursorImageCenter.Y));
				ovalPath.LineTo(new CGPoint(cursorImageCenter.X + 10, cursorImageCenter.Y));
				ovalPath.Stroke();
				cursorImage.UnlockFocus();
				Controller.Cursor = new NSCursor(cursorImage, cursorImageCenter);
				// The cursor image is built once per pointer entry; MouseExitCatched sets this
				// flag again.
				_shouldChangeMouseImage = false;
			}
		}

		public void MouseExitCatched(CGPoint point)
		{
			// Moves the ring off-view while the outside flag also stops the cursor and overlays
			// from drawing.
			_currentPoint = new CGPoint(-1000f, -1000f);
			isMouseExited = true;
			ResetCursor();
			ResetCursorOverlay();
			if (Controller != null)
			{
				Controller.Cursor = NSCursor.ArrowCursor;
				_shouldChangeMouseImage = true;
			}
		}

		public void MouseEnterCatched(CGPoint point)
		{
			isMouseExited = false;
			if (Controller != null && _shouldChangeMouseImage)
			{
				var cursorRectSize = (nfloat)BrushSize * ContextScale * (nfloat)Controller.Zoom;
				var size = new CGSize(Math.Max(cursorRectSize, 30f), Math.Max(cursorRectSize, 30f));
				var cursorImageCenter = new CGPoint(size.Width / 2, size.Height / 2);
				var cursorImage = new NSImage(size);
				cursorImage.LockFocus();
				NSColor.White.ColorWithAlphaComponent(0).SetStroke();
				var ovalPath = new NSBezierPath();
				ovalPath.MoveTo(new CGPoint(cursorImageCenter.X, cursorImageCenter.Y + 10));
				ovalPath.LineTo(new CGPoint(cursorImageCenter.X, cursorImageCenter.Y - 10));
				ovalPath.Stroke();
				ovalPath.MoveTo(new CGPoint(cursorImageCenter.X - 10, cursorImageCenter.Y));
				ovalPath.LineTo(new CGPoint(cursorImageCenter.X + 10, cursorImageCenter.Y));
				ovalPath.Stroke();
				cursorImage.UnlockFocus();
				Controller.Cursor = new NSCursor(cursorImage, cursorImageCenter);
				_shouldChangeMouseImage = false;
			}
		}

		void MergeBackgroundAndOverlay()
		{
			if (Image == null || _overlayImage == null)
			{
				return;
			}
			// The image is saved for undo before the overlay is painted into it, so undo restores
			// the state before this stroke.
			PERUndoRedoController.sharedObject().Add(new PERUndoRedoModel(PEREditorScreenController.EditorTool.Clone, Image.CGImage, null));
			Image.LockFocus();
			_overlayImage.Draw(new CGRect(CGPoint.Empty, Image.Size));
			Image.UnlockFocus();
		}

		public void BackToImage(CGImage maskImage)
		{
			if (maskImage == null)
			{
				return;
			}
			// Sets the field directly rather than through Image, so scale, source point and
			// overlay stay as they are; a null image is ignored.
			_image = new NSImage(maskImage, new CGSize(maskImage.Width, maskImage.Height));
			Redraw();
		}

		private void Redraw()
		{
			// Only marks the view dirty; the actual drawing happens later in DrawRect.
			NeedsDisplay = true;
		}
	}
}
