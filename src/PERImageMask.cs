/*
 * Keeps an editable mask as a grayscale bitmap. Stroking paints white to set pixels, or black to
 * clear them in erase mode, and FillPath closes and fills the current path. ToBool and IsMaskEmpty
 * read the byte array handed out when the context is created, taking it as the mask's current
 * pixels at one byte per pixel, row by row. GetImage and GetGrayscaleImage each clip a fresh RGBA
 * context to a snapshot of the mask and fill it, with translucent red or white respectively.
 * SetGrayscaleImage loads a mask back in. Colors, line width, caps and joins live in the mask
 * context and persist across calls.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac
{
    public class PERImageMask
    {
        #region Private Variables

        private CGBitmapContext _maskcontext = default(CGBitmapContext);
        private byte[] _maskContextBitmapData = default(byte[]);
        /// <summary>
        /// Fixed at construction. Every rectangle and every scan in this class uses these two
        /// values.
        /// </summary>
        private int _width;
        private int _height;
        private CGPath _bezierPath = default(CGPath);

        /// <summary>
        /// ToBool and IsMaskEmpty treat any nonzero byte as set. Drawing in white marks pixels and
        /// drawing in black unmarks them.
        /// </summary>
        private CGColor FILL_COLOR = NSColor.White.CGColor;
        private CGColor ERASE_COLOR = NSColor.Black.CGColor;
        /// <summary>
        /// Red at 0.3 alpha, so the overlay tints the image underneath instead of hiding it.
        /// </summary>
        private CGColor DISPLAY_MASK_COLOR = NSColor.FromRgba(1f, 0, 0f, 0.3f).CGColor;

        #endregion

        public PERImageMask(int width, int height)
        {
            _width = width;
            _height = height;

            this.Initialize();
        }

        private void Initialize()
        {
            // Also hands back the byte array that ToBool and IsMaskEmpty scan directly.
            _maskcontext = CGBitmapContextExtensions.CreateGrayscaleBitmapContext(_width, _height, out _maskContextBitmapData);   

            _maskcontext.ClearRect(CGRect.FromLTRB(0, 0, _width, _height));

            // Round caps and joins give strokes made of many short segments smooth ends and
            // corners. The round caps are also what make the dot in MoveToPoint visible.
            _maskcontext.SetLineCap(CGLineCap.Round);
            _maskcontext.SetLineJoin(CGLineJoin.Round);

            // Starts in draw mode, so the first strokes set pixels.
            this.SetEraseMode(false);
        }

        #region Public Methods

        public CGImage GetImage()
        {
            CGContext context = CGBitmapContextExtensions.CreateRgbaBitmapContext(_width, _height);

            context.SetFillColor(DISPLAY_MASK_COLOR);
            context.SetStrokeColor(DISPLAY_MASK_COLOR);

            CGRect rect = CGRect.FromLTRB(0, 0, _width, _height);
            using CGImage maskImage = _maskcontext.ToImage();
            // The gray levels of the mask act as coverage. White pixels let the red fill through
            // at its 0.3 alpha, and black ones leave the output transparent.
            context.ClipToMask(rect, maskImage);
            context.FillRect(rect);

            // The result is snapshotted before the context is disposed.
            CGImage rImage = context.AsBitmapContext().ToImage();

            context.Dispose();

            return rImage;
        }


        public CGImage GetGrayscaleImage()
        {
            CGContext context = CGBitmapContextExtensions.CreateRgbaBitmapContext(_width, _height);

            context.SetFillColor(FILL_COLOR);
            context.SetStrokeColor(FILL_COLOR);

            CGRect rect = CGRect.FromLTRB(0, 0, _width, _height);
            // Same clip-and-fill as GetImage, but with opaque white, which yields a
            // white-on-transparent copy of the mask.
            context.ClipToMask(rect, _maskcontext.ToImage());
            context.FillRect(rect);

            CGImage rImage = context.AsBitmapContext().ToImage();

            context.Dispose();

            return rImage;
        }


        public void SetGrayscaleImage(CGImage image)
        {
            // Clearing first also drops the current path, so the next stroke starts fresh.
            this.Clear();

            CGRect rect = CGRect.FromLTRB(0, 0, _width, _height);
            // The image is scaled to fill width × height, whatever its own size.
            _maskcontext.DrawImage(rect, image);
        }


        public void Clear()
        {
            _maskcontext.ClearRect(CGRect.FromLTRB(0, 0, _width, _height));
            // Dropping the path makes the next AddPathToPoint begin a new path instead of
            // continuing the old one.
            _bezierPath = null;
        }

        public bool[,] ToBool()
        {
            if (_width <= 0 && _height <= 0)
                return null;

            bool[,] mask = new bool[_width, _height];

            // Assumes one byte per pixel with no padding at the end of a row. For width 3 and
            // height 2, bytes 0–2 fill y = 0 and bytes 3–5 fill y = 1. The result is indexed [x,
            // y].
            int index = 0;

            for (int y = 0; y < _height; y++)
            {
                for (int x = 0; x < _width; x++)
                {
                    byte maskValue = _maskContextBitmapData[index++];

                    mask[x, y] = (maskValue != 0) ? true : false;
                }
            }
            return mask;
        }

        #region Getters

        public bool IsMaskEmpty
        {
            get
            {
                if (_width <= 0 && _height <= 0)
                    return true;

                // Walks the same layout as ToBool, but stops at the first nonzero byte. It returns
                // true only after every byte has been found to be zero.
                int index = 0;

                for (int y = 0; y < _height; y++)
                {
                    for (int x = 0; x < _width; x++)
                    {
                        byte maskValue = _maskContextBitmapData[index++];

                        if (maskValue != 0)
                            return false;
                    }
                }

                return true;
            }
        }
        #endregion

        public void SetEraseMode(bool eraseMode)
        {
            if (eraseMode == true)
            {
                // Both fill and stroke colors are set, so strokes and FillPath follow the same
                // mode until the next call.
                _maskcontext.SetFillColor(ERASE_COLOR);
                _maskcontext.SetStrokeColor(ERASE_COLOR);
            }
            else
            {
                _maskcontext.SetFillColor(FILL_COLOR);
                _maskcontext.SetStrokeColor(FILL_COLOR);                
            }
        }

        public void MoveToPoint(int x,int y,int strokeSize)
        {
            _maskcontext.SetLineWidth(strokeSize);
            // Each call discards the previous path and starts a new stroke at this point.
            _bezierPath = new CGPath();
            _bezierPath.MoveToPoint(x, y);
            // A zero-length segment, so that the round caps leave a dot where a lone point strokes nothing.
            _bezierPath.AddLineToPoint(x, y);
            _maskcontext.AddPath(_bezierPath);
            _maskcontext.StrokePath();
        }

        public void AddPathToPoint(int x,int y,int strokeSize)
        {
            // The whole accumulated path is stroked again on every call. A larger strokeSize here
            // therefore also widens the earlier segments of the same path.
            _maskcontext.SetLineWidth(strokeSize);
            if(_bezierPath == null){
                _bezierPath = new CGPath();
                // With no current path, this call only records a start point. Nothing becomes
                // visible until the next point adds a segment.
                _bezierPath.MoveToPoint(x, y);
            }
            else{
                _bezierPath.AddLineToPoint(x, y);
            }
            _maskcontext.AddPath(_bezierPath);
            _maskcontext.StrokePath();
        }

        public void FillPath()
        {
            if(_bezierPath != null)
            {
				// Closing joins the last point back to the start. The enclosed area is then filled
				// with the current mode's color, and the path is dropped. When no path exists,
				// nothing happens.
				_bezierPath.CloseSubpath();
                _maskcontext.AddPath(_bezierPath);
                _maskcontext.FillPath();
                _bezierPath = null;
            }
        }

        #endregion

    }
}
