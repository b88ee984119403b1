// Stand-in for Apple's CoreGraphics: CGPath and CGGradient, kept as SkiaSharp paths and colour stops.
using System;
using System.Linq;
using SkiaSharp;

namespace CoreGraphics
{
	public partial class CGPath
	{
		internal SKPath Path { get; } = new SKPath ();

		public void MoveToPoint (nfloat x, nfloat y) => Path.MoveTo ((float)x, (float)y);
		public void AddLineToPoint (nfloat x, nfloat y) => Path.LineTo ((float)x, (float)y);
		public void AddLineToPoint (CGPoint point) => AddLineToPoint (point.X, point.Y);
		public void AddEllipseInRect (CGRect rect) => Path.AddOval (CGContext.Rect (rect));
		public void CloseSubpath () => Path.Close ();

		public void AddLines (CGPoint[] points)
		{
			for (int i = 0; i < points.Length; i++) {
				if (i == 0)
					MoveToPoint (points [i].X, points [i].Y);
				else
					AddLineToPoint (points [i]);
			}
		}
	}

	public partial class CGGradient : IDisposable
	{
		internal SKColor[] Colors { get; }
		internal float[] Locations { get; }

		public CGGradient (CGColorSpace colorspace, CGColor[] colors, nfloat[] locations)
		{
			Colors = colors.Select (c => c.SKColor).ToArray ();
			Locations = locations?.Select (l => (float)l).ToArray ();
		}

		public void Dispose () { }
	}
}
