/*
 * A clone-stamp tool. The first mouse-down after a reset only records SourceOrigin. Later presses
 * and drags copy a soft-edged round patch from an offset source point onto Image, centred on the
 * pointer. The offset is SourceOrigin minus _cloneMouseDownOrigin. In aligned mode that origin is
 * fixed by the first painting press, so the source follows the pointer across strokes; otherwise
 * each press resets it. Each step draws the whole image and then the patch into a new bitmap,
 * which replaces Image, so later drags sample pixels that were already cloned. BrushSize and
 * Feather together set _featheredBrushSize, which sizes both the patch and the cursor preview.
 */
using Foundation;
using AppKit;
using CoreGraphics;
using SolneVo.Imaging.Utils;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
    [Register("PERCloneTool")]
    public class PERCloneTool : PERTool
    {
        #region Private Variables

        private CGImage _image;
        private CGColor FILL_COLOR = NSColor.White.CGColor;
        private CGColor ERASE_COLOR = NSColor.Black.CGColor;

        //Clone Tool
        CGPoint _cloneMouseDownOrigin;

        /// <summary>
        /// Brush size grown by Feather percent using integer math. For example, BrushSize 40 and
        /// Feather 25 give 40 + 1000 / 100 = 50. This is the side of every cloned patch.
        /// </summary>
        int _featheredBrushSize;
        private CGPoint _sourceOrigin;
        private int _brushSize;
        private int _feather;
        #endregion

        #region Constructors
        public PERCloneTool() 
        {
            // Reset sets BrushSize and Feather to -1, so _featheredBrushSize also works out to -1
            // until real values are assigned.
            Reset();
        }
        #endregion
        #region Public Override Methods

        override public void Reset()
        {
            // An empty source makes the next MouseDown pick a new source instead of painting.
            SourceOrigin = CGPoint.Empty;
            BrushSize = -1;
            Feather = -1;
            IsAligned = true;
            _cloneMouseDownOrigin = CGPoint.Empty;
        }

		override public void MouseDown(CGPoint point)
		{
			if (CGPoint.Empty == SourceOrigin)
			{
				// Selecting the source changes no pixels and starts no stroke.
				SourceOrigin = point;
				return;
			}

			if (IsAligned)
			{
				// Aligned mode keeps the first painting press as the anchor, so later strokes
				// continue the same source offset until ResetSource or Reset clears it.
				if (_cloneMouseDownOrigin.IsEmpty)
					_cloneMouseDownOrigin = point;
			}
			else
			{
				// Non-aligned mode re-anchors on every press, so each stroke starts sampling at
				// SourceOrigin again.
				_cloneMouseDownOrigin = point;
			}

            clone(point);
		}

		override public void MouseDragged(CGPoint point)
		{
			clone(point);
		}

		override public void MouseUp(CGPoint point)
		{
		}

        private void clone(CGPoint point)
        {
            CGPoint ClonePoint = CGPoint.Empty;
            // Maps the pointer to the matching source point. With SourceOrigin (100,100), an
            // anchor of (300,120) and the pointer at (310,130), the patch comes from (110,110).
            ClonePoint.X = point.X + (SourceOrigin.X - _cloneMouseDownOrigin.X);
            ClonePoint.Y = point.Y + (SourceOrigin.Y - _cloneMouseDownOrigin.Y);

            NSImage ClonedImage = this.ClonnedImage(ClonePoint);

            // Centres the patch on the pointer so that the brush centre lands where the user
            // clicked.
            CGRect TargetRect = CGRect.FromLTRB(point.X - ClonedImage.Size.Width / 2, point.Y - ClonedImage.Size.Height / 2,
                        point.X + ClonedImage.Size.Width / 2, point.Y + ClonedImage.Size.Height / 2);

            int Width = -1, Height = -1;

            Image.GetSize(ref Width, ref Height);

			using CGBitmapContext Context = CGBitmapContextExtensions.CreateRgbaBitmapContext(Width, Height);
            CGRect TargetRectForFullImage = CGRect.FromLTRB(0, 0, Width, Height);
            // The full image is drawn first and the patch over it, so only the patch's
            // non-transparent, gradient-masked pixels change the result.
            Context.DrawImage(TargetRectForFullImage, Image);
			Context.DrawImage(TargetRect, ClonedImage.CGImage);
			// Replacing Image makes the next drag step sample from the already updated picture.
			Image = Context.ToImage();
        }
		#endregion

		#region Public Properties
		[Export("SourceOrigin")]
		public CGPoint SourceOrigin
		{
			get { return _sourceOrigin; }
			set 
			{ 
				// Key-value notifications let bindings on the exported SourceOrigin react, for
				// example to a new source or a cleared one.
				WillChangeValue("SourceOrigin");
				_sourceOrigin = value; 
				DidChangeValue("SourceOrigin");
			}
		}
		public int BrushSize
		{
			get { return _brushSize; }
			set 
			{ 
				_brushSize = value;
                // Both setters recompute the feathered size, so BrushSize and Feather can be set
                // in either order.
                _featheredBrushSize = _brushSize + ((_brushSize * _feather) / 100);
			}
		}
		public int Feather
		{
			get { return _feather; }
			set 
			{ _feather = value;
              _featheredBrushSize = _brushSize + ((_brushSize * _feather) / 100);
			}
		}
		public bool IsAligned
		{
			get;
			set;
		}
        public CGImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
            }
        }
        #endregion

        //Reset the sorce after clear all
        public void ResetSource()
        {
            // Clears the source and the aligned anchor but keeps BrushSize, Feather and IsAligned.
            // The next MouseDown therefore picks a fresh source.
            SourceOrigin = CGPoint.Empty;
            _cloneMouseDownOrigin = CGPoint.Empty;
        }

		public override NSCursor Cursor(CGPoint location, float zoomScale)
		{
			NSCursor Cursor = NSCursor.ArrowCursor;
			CGSize ImageSize = new CGSize(50f, 50f);
			// Before a source is chosen, the cursor is a fixed 50×50 clone icon with its hot spot
			// in the centre.
			if (SourceOrigin == CGPoint.Empty)
			{
				CGPoint HotPoint = new CGPoint(ImageSize.Width / 2, ImageSize.Height / 2);
				Cursor = new NSCursor(new NSImage(ImageResource.SharedInstance().CLONE_ICON.CGImage, ImageSize), HotPoint);
			}
			else
			{
                // Sizes are multiplied by the zoom scale so that the cursor matches the brush as
                // shown on screen.
                CGSize ScaledBrushSize = new CGSize(BrushSize * zoomScale, BrushSize * zoomScale);
                CGSize ScaledFeatherBrushSize = new CGSize(_featheredBrushSize * zoomScale, _featheredBrushSize * zoomScale);
                CGPoint Center = CGPoint.Empty;

                CGSize CursorSize = CGSize.Empty;
                // A brush under 50 display points is drawn as a 50-point circle so that it stays
                // visible. The feathered size is not raised in the same way.
                if (ScaledBrushSize.Width <= 50)
                {
                    ScaledBrushSize = ImageSize;
                }

                // The larger of the scaled feathered size and the scaled brush width sizes the
                // cursor canvas.
                if (ScaledFeatherBrushSize.Width < ScaledBrushSize.Width)
                {
                    Center = new CGPoint(ScaledBrushSize.Width / 2, ScaledBrushSize.Height / 2);
                    CursorSize = ScaledBrushSize;
                }
                else
                {
                    Center = new CGPoint(ScaledFeatherBrushSize.Width / 2, ScaledFeatherBrushSize.Height / 2);
                    CursorSize = ScaledFeatherBrushSize;
                }

                NSImage cursorImage = new NSImage(CursorSize);
				cursorImage.LockFocus();

                // The feathered area and the brush circle share Center, so the preview patch and
                // the outline are concentric.
                CGRect featherBrushArea = new CGRect(Center.X - 
                                                     ScaledFeatherBrushSize.Width / 2, Center.Y - 
                                                     ScaledFeatherBrushSize.Height / 2, 
                                                 ScaledFeatherBrushSize.Width, ScaledFeatherBrushSize.Height);
                
                CGRect brushArea = new CGRect(Center.X - 
                                              ScaledBrushSize.Width / 2, Center.Y - 
                                              ScaledBrushSize.Height / 2, 
                                          ScaledBrushSize.Width, ScaledBrushSize.Height);

                // The source preview is shown only between choosing a source and the first
                // painting press. After that the cursor is just the circle and the crosshair.
                if (_cloneMouseDownOrigin == CGPoint.Empty)
                {
                    CGPoint ToPoint = new CGPoint(featherBrushArea.X, featherBrushArea.Y);
					// The preview is the real masked patch at SourceOrigin, scaled to the
					// on-screen feathered size.
					NSImage OldImage = new NSImage(this.SourceCursorImage().CGImage, ScaledFeatherBrushSize);
                    CGRect FromRect = CGRect.FromLTRB(0, 0, ScaledFeatherBrushSize.Width, ScaledFeatherBrushSize.Height);
                    OldImage.Draw(ToPoint, FromRect, NSCompositingOperation.Copy, 1f );
                }


				// A white oval marks the brush and a black crosshair, 20 points across, marks the
				// centre.
				NSBezierPath RectPath = new NSBezierPath();
				RectPath.AppendPathWithOvalInRect(brushArea);
				NSColor.White.SetStroke();
				RectPath.Stroke();

                NSBezierPath CrossPath = new NSBezierPath();
                NSColor.Black.SetStroke();
                CrossPath.MoveTo(new CGPoint(Center.X, Center.Y + 10));
                CrossPath.LineTo(new CGPoint(Center.X, Center.Y - 10));
                CrossPath.Stroke();

                CrossPath.MoveTo(new CGPoint(Center.X - 10, Center.Y));
                CrossPath.LineTo(new CGPoint(Center.X + 10, Center.Y));
                CrossPath.Stroke();
                
                cursorImage.UnlockFocus();
				// The hot spot is Center, so clicks register at the centre of the circle.
				Cursor = new NSCursor(cursorImage, Center);
			}
			return Cursor;
		}

        private NSImage SourceCursorImage()
        {
            return ClonnedImage(SourceOrigin);
        }

        /// <summary>
        /// Returns a square patch of side _featheredBrushSize centred on sourcePoint. A radial alpha
        /// mask softens its edge.
        /// </summary>
        private NSImage ClonnedImage(CGPoint sourcePoint)
        {
            // Moves the centre point to the patch's lower-left corner. A point of (100,100) with
            // size 50 gives the rectangle (75,75)–(125,125). An odd size such as 51 is halved to
            // 25.
            sourcePoint.X -= _featheredBrushSize / 2;
            sourcePoint.Y -= _featheredBrushSize / 2;
            
            CGRect ClippedImageRect = CGRect.FromLTRB(sourcePoint.X, sourcePoint.Y, sourcePoint.X + _featheredBrushSize,
                        sourcePoint.Y + _featheredBrushSize);
            
            int Width = -1, Height = -1;
            
            this.Image.GetSize(ref Width, ref Height);
            
            using CGBitmapContext Context = CGBitmapContextExtensions.CreateRgbaBitmapContext(Width, Height);
            CGRect TargetRect = CGRect.FromLTRB(0, 0, Width, Height);
            // The gradient mask clips the full-size draw, so only pixels inside the patch ellipse
            // survive, with their alpha fading toward the rim.
            Context.ClipToMask(TargetRect, this.GradientCursorImage(Width, Height, ClippedImageRect));
            Context.DrawImage(TargetRect, this.Image);
            
            // The masked full image is then cropped down to just the patch rectangle.
            return (this.partOfImage(new NSImage(Context.ToImage(), TargetRect.Size), ClippedImageRect));
        }

        /// <summary>
        /// Copies the targetRect region of input into a new image of that size, placed at its
        /// origin. A null input yields null.
        /// </summary>
        private NSImage partOfImage(NSImage input, CGRect targetRect)
        {
            if (input != null)
            {
                NSImage Result = new NSImage(targetRect.Size);
                Result.LockFocus();
                input.Draw(CGPoint.Empty, targetRect, NSCompositingOperation.Copy, 1 );
                Result.UnlockFocus();
                return Result;
            }
            return null;
        }

		/// <summary>
		/// Builds a full-image-size mask. Inside the ellipse bounded by targetRect it has an
		/// opaque-to-transparent radial gradient; everywhere else it stays transparent.
		/// </summary>
		private CGImage GradientCursorImage(int imageWidth, int imageHeight, CGRect targetRect)
		{
            byte[] RawData = null;

            using CGBitmapContext Context = CGBitmapContextExtensions.CreateRgbaBitmapContext(imageWidth, imageHeight, ref RawData);
            CGColor startColor = NSColor.FromRgba(1f, 1f, 1f, 1f).CGColor;
            CGColor endColor = NSColor.FromRgba(1f, 1f, 1f, 0f).CGColor;
            CGColor[] gradientColors = {startColor, endColor};
            nfloat[] gradientLocations = {0f, 1f};
            using CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB();
            using CGGradient gradient = new CGGradient(colorSpace, gradientColors, gradientLocations);

            CGPoint spot = new CGPoint(targetRect.GetMidX(), targetRect.GetMidY());
            CGPoint end = spot;
            // BrushSize / 2 is integer division before conversion. For BrushSize 40 and Feather
            // 25, brushSize is 20 and fillSize is 5, giving radii 15 and 25.001.
            nfloat brushSize = BrushSize / 2;
            nfloat fillSize = brushSize * Feather / 100;


            nfloat startRadius = brushSize - fillSize;
            nfloat endRadius = brushSize + fillSize + 0.001f; //+ 0.001f so finer edges will not leave

            // Clipping to the ellipse keeps the corners of the square patch transparent.
            Context.AddEllipseInRect(targetRect);
            Context.Clip();

            // DrawsBeforeStartLocation fills the area inside startRadius with the opaque start
            // colour, so the core is solid and only the ring up to endRadius fades.
            Context.DrawRadialGradient(gradient, spot, startRadius, end, endRadius, CGGradientDrawingOptions.DrawsBeforeStartLocation);
            return Context.ToImage();
		}
	}
}
