/*
 * A selection tool that draws strokes into a PERImageMask and then inpaints the selected pixels.
 * SetSize must create the mask first; until then all three mouse handlers return early. FIX and
 * BRUSH strokes use BrushSize, while LASSO_FREE traces a 1-pixel outline that is filled on
 * mouse-up. Each change to the mask, each reset and each erase posts
 * kSelectionModifiedNotification with the tool as its object. Erase converts the source image to
 * BGRA, runs Inpaint over the mask with a patch radius of 1, returns the result and clears the
 * selection.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using SolneVo.Imaging.ContentAware;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
	public class PERSelectAndEraseTool : PERTool
	{
        #region Variables
        private PERImageMask _mask;
        private int _imageWidth, _imageHeight;
        private int LASSO_BRUSH_SIZE = 1;

        #endregion
		#region Public Variables
		public static string kSelectionModifiedNotification = "SelectionModifiedNotification";
		#endregion
        #region Constructors
		public PERSelectAndEraseTool()
		{
		}
		#endregion
		#region Public Override Methods
		override public void Reset()
		{
			_mask = null;
            _imageWidth = _imageHeight = 0;
            NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
        }
        
		override public void MouseDown(CGPoint point)
		{
            if (_mask == null)
				return;

            // Point coordinates are truncated to whole mask pixels.
            int x = (int)point.X;
			int y = (int)point.Y;

			// Erase mode is turned on only for the FIX style and off for the others.
			_mask.SetEraseMode(SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.FIX);
			if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.FIX)
				_mask.MoveToPoint(x, y, BrushSize);
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.LASSO_FREE)
				_mask.MoveToPoint(x, y, LASSO_BRUSH_SIZE);
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.BRUSH)
				_mask.MoveToPoint(x, y, BrushSize);
		}

		override public void MouseDragged(CGPoint point)
		{
			if (_mask == null)
				return;

			int x = (int)point.X;
			int y = (int)point.Y;
			if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.FIX)
				_mask.AddPathToPoint(x, y, BrushSize);
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.LASSO_FREE)
				_mask.AddPathToPoint(x, y, LASSO_BRUSH_SIZE);
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.BRUSH)
				_mask.AddPathToPoint(x, y, BrushSize);
		}

		override public void MouseUp(CGPoint point)
		{
			if (_mask == null)
				return;

			int x = (int)point.X;
			int y = (int)point.Y;
			if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.FIX)
			{
				_mask.AddPathToPoint(x, y, BrushSize);
				// The notification is posted only when the stroke ends, not on every drag step.
				NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
			}
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.LASSO_FREE)
			{
				_mask.AddPathToPoint(x, y, LASSO_BRUSH_SIZE);
				// Filling closes the lasso outline and selects the whole enclosed area.
				_mask.FillPath();
				NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
			}
			else if (SelectionStyle == PERSelectEraseSubViewController.SELECTION_TYPE.BRUSH)
            {
				_mask.AddPathToPoint(x, y, BrushSize);
				NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
            }
        }

		public override NSCursor Cursor(CGPoint location, float zoomScale)
		{
			NSCursor Cursor = NSCursor.ArrowCursor;
			CGSize DefaultCursorSize = new CGSize(50f, 50f);
            // FIX gets a fixed red crosshair. BRUSH and LASSO_FREE get a red circle at the scaled
            // BrushSize with a crosshair, even though lasso strokes are drawn at width 1. Any
            // other style keeps the arrow cursor.
            switch(SelectionStyle)
            {
                case PERSelectEraseSubViewController.SELECTION_TYPE.FIX:
					{
						CGPoint HotPoint = new CGPoint(DefaultCursorSize.Width / 2, DefaultCursorSize.Height / 2);
						NSImage Image = new NSImage(DefaultCursorSize);
						Image.LockFocus();

						NSBezierPath CrossPath = new NSBezierPath();
						NSColor.Red.SetStroke();
						NSColor.Red.SetFill();
						CrossPath.MoveTo(new CGPoint(HotPoint.X, HotPoint.Y + 10));
						CrossPath.LineTo(new CGPoint(HotPoint.X, HotPoint.Y - 10));
						CrossPath.Stroke();

						CrossPath.MoveTo(new CGPoint(HotPoint.X - 10, HotPoint.Y));
						CrossPath.LineTo(new CGPoint(HotPoint.X + 10, HotPoint.Y));
						CrossPath.Stroke();

						Image.UnlockFocus();
						Cursor = new NSCursor(Image, new CGPoint((float)DefaultCursorSize.Width / 2, (float)DefaultCursorSize.Height / 2));
						break;
					}
                case PERSelectEraseSubViewController.SELECTION_TYPE.BRUSH:
                case PERSelectEraseSubViewController.SELECTION_TYPE.LASSO_FREE:
					{
                        CGSize ScaledBrushSize = new CGSize(BrushSize * zoomScale, BrushSize * zoomScale);
						// The canvas is at least 50 points, but the circle keeps its true scaled
						// size, so a small brush shows as a small ring inside the larger cursor.
						NSImage Image = (ScaledBrushSize.Width <= 50) ? new NSImage(DefaultCursorSize) : new NSImage(ScaledBrushSize);
						Image.LockFocus();

						CGPoint Center = new CGPoint(Image.Size.Width / 2, Image.Size.Height / 2);
						NSBezierPath SelectionPath = new NSBezierPath();
                        SelectionPath.AppendPathWithOvalInRect(new CGRect((float)Center.X - (float)ScaledBrushSize.Width / 2,
                                                                         (float)Center.Y - (float)ScaledBrushSize.Height / 2,
                                                                         (float)ScaledBrushSize.Width, (float)ScaledBrushSize.Height));
						NSColor.Red.SetStroke();
						NSColor.Red.SetFill();
						SelectionPath.Stroke();

						SelectionPath.MoveTo(new CGPoint(Center.X, Center.Y + 10));
						SelectionPath.LineTo(new CGPoint(Center.X, Center.Y - 10));
						SelectionPath.Stroke();

						SelectionPath.MoveTo(new CGPoint(Center.X - 10, Center.Y));
						SelectionPath.LineTo(new CGPoint(Center.X + 10, Center.Y));
						SelectionPath.Stroke();

						Image.UnlockFocus();
						Cursor = new NSCursor(Image, Center);
						break;
					}
			}
			return Cursor;
		}

		#endregion

        #region Public Properties
        public PERSelectEraseSubViewController.SELECTION_TYPE SelectionStyle { get; set; }
        public int BrushSize { get; set; }
        #endregion
        #region Public Methods
		/// <summary>
		/// Replacing the mask discards any current selection, and the notification tells observers
		/// about it.
		/// </summary>
		public void SetSize(int width, int height)
		{
            _imageWidth = width;
            _imageHeight = height;
            _mask = new PERImageMask(_imageWidth, _imageHeight);
            NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
		}

		public CGImage Erase(CGImage sourceImage)
		{
			int patchRadius = 1;
					
			// The mask is converted to per-pixel booleans that mark which pixels the inpainting
			// fills.
			var image = new MaskedImage(sourceImage.ToBGRA8(_imageWidth, _imageHeight), _mask.ToBool());
			var inpainting = new Inpaint();
			inpainting.DoInpaint(image, patchRadius);
            CGImage ResultImage = inpainting.Target.Image.GetImage(_imageWidth, _imageHeight);
			
			// The selection is cleared after each erase, so the next erase needs a new selection.
			_mask.Clear();
			NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);

			return ResultImage;
		}

		override public CGImage MaskImage
		{
			get { return _mask.GetImage(); }
		}
        public CGImage GrayscaleMaskImage
        {
			get { return _mask.GetGrayscaleImage(); }
			set
			{
				_mask.SetGrayscaleImage(value);
				NSNotificationCenter.DefaultCenter.PostNotificationName(kSelectionModifiedNotification, this);
			}
		}

		public bool IsSelectionEmpty
		{
			get
			{
                // Having no mask counts as an empty selection.
                if (_mask == null)
                    return true;
				return _mask.IsMaskEmpty;
			}
		}
		#endregion
	}
}
