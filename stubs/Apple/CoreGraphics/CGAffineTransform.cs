// Stand-in for Apple's CoreGraphics: CGAffineTransform (x' = xx*x + xy*y + x0, y' = yx*x + yy*y + y0).
using System;

namespace CoreGraphics
{
	public partial struct CGAffineTransform
	{
		public nfloat xx, yx, xy, yy, x0, y0;

		public CGAffineTransform (nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
		{
			this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
		}

		public static CGAffineTransform MakeRotation (nfloat angle)
		{
			nfloat c = (nfloat)Math.Cos (angle), s = (nfloat)Math.Sin (angle);
			return new CGAffineTransform (c, s, -s, c, 0, 0);
		}

		// Applies the translation after this transform.
		public void Translate (nfloat tx, nfloat ty)
		{
			x0 += tx;
			y0 += ty;
		}

		public CGPoint TransformPoint (CGPoint point) => new CGPoint (xx * point.X + xy * point.Y + x0, yx * point.X + yy * point.Y + y0);

		public CGRect TransformRect (CGRect rect)
		{
			var p = new [] { TransformPoint (rect.Location), TransformPoint (new CGPoint (rect.GetMaxX (), rect.Y)), TransformPoint (new CGPoint (rect.X, rect.GetMaxY ())), TransformPoint (new CGPoint (rect.GetMaxX (), rect.GetMaxY ())) };
			nfloat l = p [0].X, t = p [0].Y, r = l, b = t;
			foreach (var q in p) {
				l = nfloat.Min (l, q.X); r = nfloat.Max (r, q.X);
				t = nfloat.Min (t, q.Y); b = nfloat.Max (b, q.Y);
			}
			return CGRect.FromLTRB (l, t, r, b);
		}
	}
}
