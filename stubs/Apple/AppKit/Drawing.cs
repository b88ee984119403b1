// Stand-in for Apple's AppKit drawing: NSGraphicsContext over a CGContext; NSBezierPath and NSGradient draw into the current one.
using System;
using CoreGraphics;
using SkiaSharp;

namespace AppKit
{
	public enum NSCompositingOperation { Copy = 1, SourceOver = 2, SourceAtop = 5, DestinationOver = 6, DestinationOut = 8 }

	public enum NSWindingRule { NonZero, EvenOdd }

	public partial class NSGraphicsContext
	{
		[ThreadStatic] static NSGraphicsContext current;

		internal NSGraphicsContext (CGContext context) { CGContext = context; }

		public static NSGraphicsContext CurrentContext {
			get => current;
			set => current = value;
		}

		public CGContext CGContext { get; }
		public CGContext GraphicsPort => CGContext;

		public static NSGraphicsContext FromBitmap (NSBitmapImageRep bitmapRep) => new NSGraphicsContext (bitmapRep.Focus ());

		public void SaveGraphicsState () => CGContext.SaveState ();
		public void RestoreGraphicsState () => CGContext.RestoreState ();
	}

	public partial class NSBezierPath
	{
		readonly CGPath path = new CGPath ();

		public nfloat LineWidth { get; set; } = 1;
		public NSWindingRule WindingRule { get; set; }

		public CGRect Bounds {
			get {
				// SkiaSharp's Bounds counts the control points of curves, so a curved path gets
				// AppKit's controlPointBounds here rather than its tighter bounds.
				var b = path.Path.Bounds;
				return new CGRect (b.Left, b.Top, b.Width, b.Height);
			}
		}

		public static NSBezierPath FromRoundedRect (CGRect rect, nfloat xRadius, nfloat yRadius)
		{
			var path = new NSBezierPath ();
			path.AppendPathWithRoundedRect (rect, xRadius, yRadius);
			return path;
		}

		public void MoveTo (CGPoint point) => path.Path.MoveTo (Point (point));
		public void LineTo (CGPoint point) => path.Path.LineTo (Point (point));
		public void CurveTo (CGPoint endPoint, CGPoint controlPoint1, CGPoint controlPoint2) => path.Path.CubicTo (Point (controlPoint1), Point (controlPoint2), Point (endPoint));
		public void ClosePath () => path.Path.Close ();
		public void AppendPathWithRect (CGRect rect) => path.Path.AddRect (CGContext.Rect (rect));
		public void AppendPathWithOvalInRect (CGRect rect) => path.Path.AddOval (CGContext.Rect (rect));
		public void AppendPathWithRoundedRect (CGRect rect, nfloat xRadius, nfloat yRadius) => path.Path.AddRoundRect (CGContext.Rect (rect), (float)xRadius, (float)yRadius);

		public void Fill ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null)
				return;
			context.AddPath (path);
			context.DrawPath (WindingRule == NSWindingRule.EvenOdd ? CGPathDrawingMode.EOFill : CGPathDrawingMode.Fill);
		}

		// The path's own line width, butt caps and miter joins, whatever the context has.
		public void Stroke ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null)
				return;
			context.SaveState ();
			context.SetLineWidth (LineWidth);
			context.SetLineCap (CGLineCap.Butt);
			context.SetLineJoin (CGLineJoin.Miter);
			context.AddPath (path);
			context.StrokePath ();
			context.RestoreState ();
		}

		public void AddClip ()
		{
			using (var clip = new SKPath (path.Path) { FillType = WindingRule == NSWindingRule.EvenOdd ? SKPathFillType.EvenOdd : SKPathFillType.Winding })
				NSGraphicsContext.CurrentContext?.CGContext.Canvas.ClipPath (clip, SKClipOperation.Intersect, true);
		}

		static SKPoint Point (CGPoint p) => new SKPoint ((float)p.X, (float)p.Y);
	}

	public partial class NSGradient
	{
		readonly CGGradient gradient;

		public NSGradient (NSColor startingColor, NSColor endingColor)
		{
			gradient = new CGGradient (CGColorSpace.CreateDeviceRGB (), new [] { startingColor.CGColor, endingColor.CGColor }, new nfloat [] { 0, 1 });
		}

		// The angle is in degrees, 0 running left to right and 90 bottom to top, across the path's bounds.
		public void DrawInBezierPath (NSBezierPath path, nfloat angle)
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context == null)
				return;
			var b = path.Bounds;
			double a = (double)angle * Math.PI / 180, dx = Math.Cos (a), dy = Math.Sin (a);
			var half = (Math.Abs (b.Width * dx) + Math.Abs (b.Height * dy)) / 2;
			context.SaveState ();
			path.AddClip ();
			context.DrawLinearGradient (gradient, new CGPoint (b.GetMidX () - dx * half, b.GetMidY () - dy * half), new CGPoint (b.GetMidX () + dx * half, b.GetMidY () + dy * half),
				CGGradientDrawingOptions.DrawsBeforeStartLocation | CGGradientDrawingOptions.DrawsAfterEndLocation);
			context.RestoreState ();
		}
	}
}
