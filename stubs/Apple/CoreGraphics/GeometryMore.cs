// Stand-in for Apple's CoreGraphics geometry: the CGPoint and CGRect members the program calls beyond Geometry.cs.
using System;

namespace CoreGraphics
{
	public partial struct CGPoint
	{
		public CGPoint (CGPoint point) { X = point.X; Y = point.Y; }
	}

	public partial struct CGRect
	{
		public static CGRect FromLTRB (nfloat left, nfloat top, nfloat right, nfloat bottom) => new CGRect (left, top, right - left, bottom - top);
	}

	public static class RectangleFExtensions
	{
	}
}
