// Stand-in for Apple's CoreGraphics: CGContext, drawing handed on to a SkiaSharp canvas flipped so
// that y runs up, with the graphics state (colours, line, blend, mask) kept here.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using SkiaSharp;

namespace CoreGraphics
{
	public partial class CGContext : IDisposable
	{
		class GState
		{
			internal SKColor Fill = SKColors.Black, Stroke = SKColors.Black;
			internal float LineWidth = 1;
			internal SKStrokeCap Cap = SKStrokeCap.Butt;
			internal SKStrokeJoin Join = SKStrokeJoin.Miter;
			internal SKBlendMode Blend = SKBlendMode.SrcOver;
			internal CGInterpolationQuality Quality;
			internal SKPathEffect Dash;
			internal SKImage Mask;
			internal SKMatrix MaskMatrix;
			internal GState Copy () => (GState)MemberwiseClone ();
		}

		GState state = new GState ();
		readonly Stack<GState> states = new Stack<GState> ();
		readonly SKPaint paint = new SKPaint { IsAntialias = true, StrokeMiter = 10 };
		SKPath path = new SKPath ();

		internal SKCanvas Canvas { get; }

		// Draws on the canvas with y up: height is the canvas height in pixels.
		internal CGContext (SKCanvas canvas, int height)
		{
			Canvas = canvas;
			canvas.Translate (0, height);
			canvas.Scale (1, -1);
		}

		public CGInterpolationQuality InterpolationQuality {
			get => state.Quality;
			set => state.Quality = value;
		}

		public CGBitmapContext AsBitmapContext () => this as CGBitmapContext;

		// Nothing is freed here: a caller may keep a graphics port past its drawing; the collector frees it.
		public void Dispose () { }

		#region State
		public void SaveState ()
		{
			states.Push (state.Copy ());
			Canvas.Save ();
		}

		public void RestoreState ()
		{
			if (states.Count == 0)
				return;
			state = states.Pop ();
			Canvas.Restore ();
		}

		public void BeginTransparencyLayer (NSDictionary auxiliaryInfo)
		{
			states.Push (state.Copy ());
			using (var p = new SKPaint { BlendMode = state.Blend })
				Canvas.SaveLayer (p);
			state.Blend = SKBlendMode.SrcOver;
		}

		public void EndTransparencyLayer () => RestoreState ();

		public void TranslateCTM (nfloat tx, nfloat ty) => Canvas.Translate ((float)tx, (float)ty);
		public void ScaleCTM (nfloat sx, nfloat sy) => Canvas.Scale ((float)sx, (float)sy);
		public void RotateCTM (nfloat angle) => Canvas.RotateRadians ((float)angle);

		public void SetFillColor (CGColor color) => state.Fill = color.SKColor;
		public void SetFillColor (nfloat gray, nfloat alpha) => SetFillColor (new CGColor (gray, alpha));
		public void SetFillColor (nfloat red, nfloat green, nfloat blue, nfloat alpha) => SetFillColor (new CGColor (red, green, blue, alpha));
		public void SetStrokeColor (CGColor color) => state.Stroke = color.SKColor;
		public void SetLineWidth (nfloat width) => state.LineWidth = (float)width;
		public void SetLineDash (nfloat phase, nfloat[] lengths)
		{
			var l = lengths?.Select (v => (float)v).ToArray ();
			state.Dash = l == null || l.Length == 0 ? null : SKPathEffect.CreateDash (l.Length % 2 == 0 ? l : l.Concat (l).ToArray (), (float)phase);
		}

		public void SetLineCap (CGLineCap cap) => state.Cap = (SKStrokeCap)cap;
		public void SetLineJoin (CGLineJoin join) => state.Join = (SKStrokeJoin)join;

		public void SetBlendMode (CGBlendMode mode)
		{
			// Only Clear and DestinationAtop are honoured in this stub; every other mode, Multiply
			// or Screen for instance, draws as normal source-over, unlike CoreGraphics, which
			// blends with the requested mode.
			state.Blend = mode == CGBlendMode.Clear ? SKBlendMode.Clear : mode == CGBlendMode.DestinationAtop ? SKBlendMode.DstATop : SKBlendMode.SrcOver;
		}
		#endregion

		#region Clipping
		public void Clip ()
		{
			Canvas.ClipPath (path, SKClipOperation.Intersect, true);
			path = new SKPath ();
		}

		// The mask's gray (or its alpha, for an image with alpha) becomes the coverage of later drawing inside rect.
		public void ClipToMask (CGRect rect, CGImage mask)
		{
			var r = Rect (rect);
			Canvas.ClipRect (r);
			state.MaskMatrix = Canvas.TotalMatrix.PreConcat (SKMatrix.CreateTranslation (r.Left, r.Bottom)).PreConcat (SKMatrix.CreateScale (r.Width / mask.Bitmap.Width, -r.Height / mask.Bitmap.Height));
			var bitmap = mask.Bitmap;
			state.Mask = mask.IsGray ? SKImage.FromPixelCopy (new SKPixmap (bitmap.Info.WithColorType (SKColorType.Alpha8).WithAlphaType (SKAlphaType.Premul), bitmap.GetPixels (), bitmap.RowBytes)) : SKImage.FromBitmap (bitmap);
		}
		#endregion

		#region Paths
		public void MoveTo (nfloat x, nfloat y) => path.MoveTo ((float)x, (float)y);
		public void AddPath (CGPath p) => path.AddPath (p.Path);
		public void AddEllipseInRect (CGRect rect) => path.AddOval (Rect (rect));
		public void AddRect (CGRect rect) => path.AddRect (Rect (rect));

		public void FillPath () => DrawPath (CGPathDrawingMode.Fill);
		public void StrokePath () => DrawPath (CGPathDrawingMode.Stroke);

		public void DrawPath (CGPathDrawingMode mode)
		{
			path.FillType = mode == CGPathDrawingMode.EOFill || mode == CGPathDrawingMode.EOFillStroke ? SKPathFillType.EvenOdd : SKPathFillType.Winding;
			// A lone point is stroked as a dot, which round caps make visible.
			if (path.PointCount == 1)
				path.LineTo (path.LastPoint);
			var p = path;
			Draw (() => {
				if (mode != CGPathDrawingMode.Stroke)
					Canvas.DrawPath (p, Paint (state.Fill, false));
				if (mode >= CGPathDrawingMode.Stroke)
					Canvas.DrawPath (p, Paint (state.Stroke, true));
			});
			path = new SKPath ();
		}
		#endregion

		#region Drawing
		public void ClearRect (CGRect rect)
		{
			Canvas.Save ();
			Canvas.ClipRect (Rect (rect));
			Canvas.Clear (SKColors.Transparent);
			Canvas.Restore ();
		}

		public void FillRect (CGRect rect) => Draw (() => Canvas.DrawRect (Rect (rect), Paint (state.Fill, false)));

		public void StrokeRectWithWidth (CGRect rect, nfloat width)
		{
			Draw (() => {
				var p = Paint (state.Stroke, true);
				p.StrokeWidth = (float)width;
				Canvas.DrawRect (Rect (rect), p);
			});
		}

		// Drawn upright: the image's top row goes to the top (largest y) of rect.
		public void DrawImage (CGRect rect, CGImage image)
		{
			if (image == null)
				return;
			var r = Rect (rect);
			Draw (() => {
				Canvas.Save ();
				Canvas.Translate (r.Left, r.Bottom);
				Canvas.Scale (1, -1);
				using (var img = SKImage.FromBitmap (image.Bitmap))
					Canvas.DrawImage (img, new SKRect (0, 0, r.Width, r.Height), Sampling, Paint (SKColors.Black, false));
				Canvas.Restore ();
			});
		}

		public void DrawLinearGradient (CGGradient gradient, CGPoint startPoint, CGPoint endPoint, CGGradientDrawingOptions options)
		{
			SKPoint s = Point (startPoint), e = Point (endPoint);
			DrawGradient (SKShader.CreateLinearGradient (s, e, gradient.Colors, gradient.Locations, SKShaderTileMode.Clamp),
				(options.HasFlag (CGGradientDrawingOptions.DrawsBeforeStartLocation) ? null : HalfPlane (s, e - s), SKClipOperation.Intersect),
				(options.HasFlag (CGGradientDrawingOptions.DrawsAfterEndLocation) ? null : HalfPlane (e, s - e), SKClipOperation.Intersect));
		}

		public void DrawRadialGradient (CGGradient gradient, CGPoint startCenter, nfloat startRadius, CGPoint endCenter, nfloat endRadius, CGGradientDrawingOptions options)
		{
			SKPoint s = Point (startCenter), e = Point (endCenter);
			DrawGradient (SKShader.CreateTwoPointConicalGradient (s, (float)startRadius, e, (float)endRadius, gradient.Colors, gradient.Locations, SKShaderTileMode.Clamp),
				(options.HasFlag (CGGradientDrawingOptions.DrawsBeforeStartLocation) ? null : Circle (s, startRadius), SKClipOperation.Difference),
				(options.HasFlag (CGGradientDrawingOptions.DrawsAfterEndLocation) ? null : Circle (e, endRadius), SKClipOperation.Intersect));
		}

		// Paints the shader over the clip, less the parts before its start and after its end unless asked for.
		void DrawGradient (SKShader shader, params (SKPath Path, SKClipOperation Operation)[] clips)
		{
			Draw (() => {
				Canvas.Save ();
				foreach (var clip in clips.Where (c => c.Path != null))
					Canvas.ClipPath (clip.Path, clip.Operation, true);
				var p = Paint (SKColors.Black, false);
				p.Shader = shader;
				Canvas.DrawPaint (p);
				Canvas.Restore ();
			});
			shader.Dispose ();
		}

		static SKPath Circle (SKPoint center, nfloat radius)
		{
			var circle = new SKPath ();
			circle.AddCircle (center.X, center.Y, (float)radius);
			return circle;
		}

		static SKPath HalfPlane (SKPoint origin, SKPoint direction)
		{
			const float far = 1e6f;
			var d = direction.Length > 0 ? new SKPoint (direction.X / direction.Length, direction.Y / direction.Length) : new SKPoint (1, 0);
			var n = new SKPoint (-d.Y * far, d.X * far);
			var plane = new SKPath ();
			plane.AddPoly (new [] { origin + n, origin + n + new SKPoint (d.X * far, d.Y * far), origin - n + new SKPoint (d.X * far, d.Y * far), origin - n });
			return plane;
		}
		#endregion

		// High is trilinear (linear within and between mipmap levels): smooth when shrinking, and an aligned 1:1 copy stays exact.
		SKSamplingOptions Sampling => state.Quality == CGInterpolationQuality.None ? new SKSamplingOptions (SKFilterMode.Nearest)
			: state.Quality == CGInterpolationQuality.High ? new SKSamplingOptions (SKFilterMode.Linear, SKMipmapMode.Linear)
			: new SKSamplingOptions (SKFilterMode.Linear);

		SKPaint Paint (SKColor color, bool stroke)
		{
			paint.Shader = null;
			paint.Color = color;
			paint.Style = stroke ? SKPaintStyle.Stroke : SKPaintStyle.Fill;
			paint.StrokeWidth = state.LineWidth;
			paint.StrokeCap = state.Cap;
			paint.StrokeJoin = state.Join;
			paint.PathEffect = stroke ? state.Dash : null;
			paint.BlendMode = state.Blend;
			return paint;
		}

		// Runs a drawing step, through a layer faded by the mask when one is set.
		void Draw (Action draw)
		{
			if (state.Mask == null) {
				draw ();
				return;
			}
			Canvas.SaveLayer ();
			draw ();
			Canvas.Save ();
			Canvas.SetMatrix (in state.MaskMatrix);
			using (var p = new SKPaint { BlendMode = SKBlendMode.DstIn })
				Canvas.DrawImage (state.Mask, 0, 0, new SKSamplingOptions (SKFilterMode.Linear), p);
			Canvas.Restore ();
			Canvas.Restore ();
		}

		internal static SKRect Rect (CGRect r) => new SKRect ((float)r.GetMinX (), (float)r.GetMinY (), (float)r.GetMaxX (), (float)r.GetMaxY ());
		static SKPoint Point (CGPoint p) => new SKPoint ((float)p.X, (float)p.Y);
	}
}
