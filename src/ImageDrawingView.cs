/*
 * Draws an NSImage rotated about the view's center and sizes the view to the image scaled by a
 * zoom factor. Setting Image computes a starting zoom from ParentSize and MinDisplaySize, clamps
 * it between MinZoom and MaxZoom, and reports it through ZoomChanged. Later changes to Zoom or
 * ImageSize recompute the display size, which auto layout reads as the intrinsic content size, and
 * lay out the superview at once. The angle comes from DisplayingImageModel's AngleChanged event
 * and is applied only when drawing.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Linq;

namespace PhotoEraser.Mac
{
	[Register("ImageDrawingView")]
	public class ImageDrawingView: NSView
	{
		/// <summary>
		/// Image size times zoom. IntrinsicContentSize returns it, so auto layout sizes the view
		/// from it.
		/// </summary>
		CGSize _displaySize;
        NSImage _image;
        CGSize _imageSize;
        float _zoom;
        int _angle;
        CGSize _transformatedImageSize;

		public ImageDrawingView()
		{
			Initialize();
		}

		public ImageDrawingView(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
        public ImageDrawingView(CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		void Initialize()
		{
			// Each constructor subscribes once to the shared model. The handler only stores the
			// angle, which DrawImage reads on the next draw.
			DisplayingImageModel.Instance.AngleChanged += (_, angle) => 
			{
				Angle = angle;
			};
		}

		/// <summary>
		/// The event starts with an empty handler, so it can be raised without a null check even
		/// when nobody subscribed.
		/// </summary>
		public event EventHandler<float> ZoomChanged = (s, e) => { };

		CGSize DisplaySize
        {
            get
            {
                return _displaySize;
            }
            // While an image is set, InvalidateDisplaySize recomputes the field from image size
            // and zoom and replaces the assigned value. Without an image, the assigned value
            // stays.
            set
            {
                _displaySize = value;
                InvalidateDisplaySize();
            }
        }

		/// <summary>
		/// Bounds the starting zoom for large images. It must be set before Image to have any
		/// effect.
		/// </summary>
		public CGSize ParentSize {get; set;}

		/// <summary>
		/// An image smaller than this in either dimension is scaled up at first, not fitted into
		/// ParentSize.
		/// </summary>
		public CGSize MinDisplaySize { get; set; } = new CGSize(440, 250);

		public override CGSize IntrinsicContentSize
        {
            get 
            {
            	return DisplaySize;
            }
        }

		public override void DrawRect (CGRect dirtyRect)
        {
			base.DrawRect(dirtyRect);
            DrawImage();
        }

        void DrawImage()
        {
            if(Image != null)
            {
                using(var transform = new NSAffineTransform())
                {
                    var currentContext = NSGraphicsContext.CurrentContext;
                    // Saving here and restoring after the draw keeps the rotation from reaching
                    // whatever draws next in this context.
                    currentContext.SaveGraphicsState();
                    // The angle is converted from degrees to radians. Rotating Bounds gives the
                    // bounding box of the rotated view. Its size does not depend on the sign of
                    // the rotation, so it matches the -Angle used below.
                    var rotation = CGAffineTransform.MakeRotation((float)(Angle / 180f * 3.14f));
                    var rotatedBounds = rotation.TransformRect(Bounds);
                    // The image shrinks so that its rotated box fits the view: 100x100 bounds at
                    // 45 degrees give a box of about 141x141, a factor of about 0.707, and a
                    // drawing rectangle of about 70.7 square inset about 14.6 on each side.
                    var factor = Math.Min((double)(Bounds.Width / rotatedBounds.Width), (double)(Bounds.Height / rotatedBounds.Height));
                    var drawingRect = new CGRect((double)Bounds.Width * (1 - factor) / 2,
                                                 (double)Bounds.Height * (1 - factor) / 2,
                                                 (double)Bounds.Width * factor,
                                                 (double)Bounds.Height * factor);
                    // Translating to the center, rotating, then translating back rotates the
                    // drawing about the view's center, not about its origin.
                    transform.Translate(Bounds.GetMidX(), Bounds.GetMidY());
                    transform.RotateByDegrees(-Angle);
                    transform.Translate(-Bounds.GetMidX(), -Bounds.GetMidY());
                    transform.Concat();
                    Image.Draw(drawingRect);
                    currentContext.RestoreGraphicsState();
                }
            }  
        }

        /// <summary>
        /// Setting the angle only stores it. The new angle appears at the next DrawRect.
        /// </summary>
        public int Angle
        {
            set
            {
                _angle = value;
            }
            get
            {
                return _angle;
            }
        }

        public float Zoom 
        {
            set
            {
                // Out-of-range values are clamped first: with the defaults 0.1 and 4, asking for 5
                // stores 4 and reports 4 to ZoomChanged.
                if(value < MinZoom)
                {
                    value = MinZoom;
                }

                if(value > MaxZoom)
                {
                    value = MaxZoom;
                }

                _zoom = value;
                ZoomChanged(this, value);
                InvalidateDisplaySize();
            }
            get 
            {
                return _zoom;
            }
        }

        public CGSize ImageSize 
        {
            set
            {
                // This changes the size used for display without replacing the image. The next
                // Image assignment resets it to the image's own size.
                _imageSize = value;
                InvalidateDisplaySize();
            }
            get
            {
            	return _imageSize;
            }
        }

        public CGSize TransformatedImageSize
        {
            set
            {
                _transformatedImageSize = value;
            }
            get
            {
                return _transformatedImageSize;
            }
        }

        public NSImage Image
        {
            set
            {
                _image = value;
                if (_image != null)
                {
                    // The zoom is recalculated for each new image, so set ParentSize and
                    // MinDisplaySize before Image. Like Zoom, it is clamped and reported.
                    _zoom = Math.Min(MaxZoom, Math.Max(MinZoom, CalculateOriginZoom(_image.Size)));
                    _imageSize = _image.Size;
                    // The DisplaySize setter runs InvalidateDisplaySize, which recomputes the same
                    // size and performs layout.
                    DisplaySize = new CGSize(_imageSize.Width * _zoom, _imageSize.Height * _zoom);  
                    ZoomChanged(this, _zoom);
                }
            }
            get
            {
                return _image;
            }
        }

        float _maxZoom = 4;
        /// <summary>
        /// Changing either bound does not re-clamp the current zoom. It takes effect at the next
        /// Zoom or Image assignment.
        /// </summary>
        public float MaxZoom 
        {
            set
            {
                _maxZoom = value;
                MaxZoomChanged(this, value);
            }
            get
            {
                return _maxZoom;
            }
        }

        float _minZoom = 0.1f;
        public float MinZoom 
        {
            set
            {
                _minZoom = value;
				MinZoomChanged(this, value);
            }
            get
            {
                return _minZoom;
            }
        }

        public event EventHandler<float> MinZoomChanged = (s, e) => { };
        public event EventHandler<float> MaxZoomChanged = (s, e) => { };

        /// <summary>
        /// Without an image, nothing happens. Otherwise the superview is laid out now, so the new
        /// size applies at once and not at a later layout pass.
        /// </summary>
        void InvalidateDisplaySize()
        {
            if(_image != null)
            {
                _displaySize = new CGSize(_imageSize.Width * _zoom, _imageSize.Height * _zoom);
                InvalidateIntrinsicContentSize();
                Superview.LayoutSubtreeIfNeeded();
            }
        }

        /// <summary>
        /// Two cases. With MinDisplaySize 440x250, an image of 200x300 gives max(2.2, 0.83) = 2.2,
        /// which scales it up to cover the minimum. An image of 2000x1000 in a 800x600 parent gives
        /// min(0.4, 0.6) = 0.4, which fits it inside the parent.
        /// </summary>
        float CalculateOriginZoom(CGSize imageSize)
        {
			var maxWidth = ParentSize.Width;
			var maxHeight = ParentSize.Height;
            var imageWidth = imageSize.Width;
            var imageHeight = imageSize.Height;
            nfloat ratioHeight = 1.0f;
            if (MinDisplaySize.Height > imageHeight || MinDisplaySize.Width > imageWidth)
            {
                ratioHeight = MinDisplaySize.Height / imageHeight;
                return (float)Math.Max((double)(MinDisplaySize.Width / imageWidth), (double)ratioHeight);
            }
            else
            {
                ratioHeight = maxHeight / imageHeight;
                return (float)Math.Min((double)(maxWidth / imageWidth), (double)ratioHeight);
            }
        }
	}
}
