/*
 * Paints a tiled pattern over the image outline as rotated by the shared model's angle, then cuts
 * a transparent hole where the crop rectangle is. The four corner points are recomputed from
 * Bounds and DisplayingImageModel.Angle when the frame size or the angle changes. The AngleChanged
 * handler is attached in Initialize. DrawRect only reads the stored corners and CropRect.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using PhotoEditor.Shared;
using System.Linq;

namespace PhotoEraser.Mac
{
    [Register("CropViewOverlayView")]
    public class CropViewOverlayView : NSView
    {
        public CropViewOverlayView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public CropViewOverlayView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        [Export("initWithFrame:")]
        public CropViewOverlayView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public CropViewOverlayView()
        {
            Initialize();
        }

        private NSImage _tileImage;

        /// <summary>
        /// Its y is measured from the top of the frame, and DrawRect flips it; setting it only
        /// redraws, because the corners do not depend on it.
        /// </summary>
        private CGRect _cropRect;

        public CGRect CropRect
        {
            get { return _cropRect; }
            set
            {
                _cropRect = value;
                Redraw();
            }
        }

        void Initialize()
        {
            _tileImage = new NSImage("crop_background.png");
            // The handler recomputes the corners before redrawing, so the outline follows each
            // angle set from CropRotateView.
            DisplayingImageModel.Instance.AngleChanged += OnImageRotated;
        }

        /// <summary>
        /// The shared model outlives the overlay, so the overlay leaves it when it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DisplayingImageModel.Instance.AngleChanged -= OnImageRotated;
            base.Dispose(disposing);
        }

        public CGPoint TopLeftPoint { get; private set; }
        public CGPoint TopRightPoint { get; private set; }
        public CGPoint BottomRightPoint { get; private set; }
        public CGPoint BottomLeftPoint { get; private set; }

        /// <summary>
        /// The corners are derived from Bounds, so a resize must recompute them.
        /// </summary>
        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            RecalculatePoints();
        }

        void RecalculatePoints()
        {
            var degrees = DisplayingImageModel.Instance.Angle;
            var m = CGAffineTransform.MakeRotation(((float)degrees / 180f * 3.14f));
            m.TransformRect(Bounds);

            var width = Bounds.Width;
            var height = Bounds.Height;
            var x0 = width / 2;
            var y0 = height / 2;
            var pt = m.TransformPoint(new CGPoint(0, height));
            m.Translate(-x0, -y0);
            pt = m.TransformPoint(new CGPoint(0, height));
            var center = new CGPoint(x0, y0);
            // The four Bounds corners are turned about the view center by the model angle; p1 and
            // p2 start at y = height and become the top corners, p3 and p4 start at y = 0.
            var p1 = MathExtentions.RotatePoint(new CGPoint(0, height), degrees, center);
            var p2 = MathExtentions.RotatePoint(new CGPoint(width, height), degrees, center);
            var p3 = MathExtentions.RotatePoint(new CGPoint(0, 0), degrees, center);
            var p4 = MathExtentions.RotatePoint(new CGPoint(width, 0), degrees, center);

            CGPoint[] points;
            points = new CGPoint[] { p1, p2, p3, p4 };
            var xs = points.Select(p => p.X).ToArray();
            var ys = points.Select(p => p.Y).ToArray();
            // w and h are the extents of the turned corners, and r is the largest scale at which
            // that box still fits in Bounds. Example: a 400×200 view whose corners come back a
            // quarter turn round gives w 200 and h 400, so wr 2, hr 0.5 and r 0.5.
            var w = xs.Max() - xs.Min();
            var h = ys.Max() - ys.Min();
            var wr = width / w;
            var hr = height / h;

            var r = (float)Math.Min(wr, hr);

            // Scaling multiplies coordinates about (0, 0), which also moves the shape; dx and dy
            // below shift the scaled box's middle back onto the view center.
            p1 = new CGPoint(p1.X * r, p1.Y * r);
            p2 = new CGPoint(p2.X * r, p2.Y * r);
            p3 = new CGPoint(p3.X * r, p3.Y * r);
            p4 = new CGPoint(p4.X * r, p4.Y * r);
            points = new CGPoint[] { p1, p2, p3, p4 };
            xs = points.Select(p => p.X).ToArray();
            ys = points.Select(p => p.Y).ToArray();
            var rectf = CGRect.FromLTRB(xs.Min(), ys.Min(), xs.Max(), ys.Max());
            var mx = rectf.GetMidX();
            var my = rectf.GetMidY();
            var dx = (float)(center.X - mx);
            var dy = (float)(center.Y - my);

            TopLeftPoint = new CGPoint(p1.X + dx, p1.Y + dy);
            TopRightPoint = new CGPoint(p2.X + dx, p2.Y + dy);
            BottomLeftPoint = new CGPoint(p3.X + dx, p3.Y + dy);
            BottomRightPoint = new CGPoint(p4.X + dx, p4.Y + dy);
        }

        public override void DrawRect(CGRect rect)
        {
            // The transparency layer groups the pattern and the hole, so the Clear blend below
            // erases only the pattern drawn inside this layer and leaves the hole transparent.
            NSGraphicsContext.CurrentContext.CGContext.BeginTransparencyLayer(null);

            var imageBackgroundColor = NSColor.FromPatternImage(_tileImage);
            imageBackgroundColor.SetFill();
            var imageBackgroundPath = new NSBezierPath();
            // The corners are joined around the outline, top-left, top-right, bottom-right,
            // bottom-left, so the path does not cross itself.
            imageBackgroundPath.MoveTo(TopLeftPoint);
            imageBackgroundPath.LineTo(TopRightPoint);
            imageBackgroundPath.LineTo(BottomRightPoint);
            imageBackgroundPath.LineTo(BottomLeftPoint);
            imageBackgroundPath.ClosePath();
            imageBackgroundPath.Fill();

            if (CropRect != CGRect.Empty)
            {
                NSColor.White.SetFill();

                NSGraphicsContext.CurrentContext.CGContext.SetBlendMode(CGBlendMode.Clear);
                var cutAreaPath = new NSBezierPath();

                var frameHeight = Frame.Height;
                // The hole is inset by 3 points on every side, and its y values are flipped
                // against the frame height. Example: CropRect (100, 50, 200, 100) in a 400-high
                // frame gives x 103 to 297 and y 347 down to 253.
                int tempMargin = 3, tempPadding = 3;
                cutAreaPath.MoveTo(new CGPoint(CropRect.Left + tempMargin, frameHeight - CropRect.Top - tempPadding));
                cutAreaPath.LineTo(new CGPoint(CropRect.Right - tempMargin, frameHeight - CropRect.Top - tempPadding));
                cutAreaPath.LineTo(new CGPoint(CropRect.Right - tempMargin, frameHeight - CropRect.Bottom + tempPadding));
                cutAreaPath.LineTo(new CGPoint(CropRect.Left + tempMargin, frameHeight - CropRect.Bottom + tempPadding));
                cutAreaPath.ClosePath();
                cutAreaPath.Fill();
            }

            NSGraphicsContext.CurrentContext.CGContext.EndTransparencyLayer();
        }

        void OnImageRotated(object sender, int e)
        {
            RecalculatePoints();
            Redraw();
        }

        void Redraw()
        {
            this.NeedsDisplay = true;
        }
    }
}
