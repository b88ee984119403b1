// Stand-in for Apple's CoreGraphics geometry: CGPoint, CGSize and CGRect in nfloat.
using System;

namespace CoreGraphics
{
	public partial struct CGPoint : IEquatable<CGPoint>
	{
		public nfloat X;
		public nfloat Y;

		public static readonly CGPoint Empty;

		public CGPoint (nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint (double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
		public CGPoint (float x, float y) { X = x; Y = y; }

		public bool IsEmpty => X == 0 && Y == 0;

		public static bool operator == (CGPoint a, CGPoint b) => a.X == b.X && a.Y == b.Y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public bool Equals (CGPoint other) => this == other;
		public override bool Equals (object obj) => obj is CGPoint p && this == p;
		public override int GetHashCode () => HashCode.Combine (X, Y);
		public override string ToString () => $"{{X={X}, Y={Y}}}";
	}

	public partial struct CGSize : IEquatable<CGSize>
	{
		public nfloat Width;
		public nfloat Height;

		public static readonly CGSize Empty;

		public CGSize (nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize (double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
		public CGSize (float width, float height) { Width = width; Height = height; }

		public static bool operator == (CGSize a, CGSize b) => a.Width == b.Width && a.Height == b.Height;
		public static bool operator != (CGSize a, CGSize b) => !(a == b);
		public bool Equals (CGSize other) => this == other;
		public override bool Equals (object obj) => obj is CGSize s && this == s;
		public override int GetHashCode () => HashCode.Combine (Width, Height);
		public override string ToString () => $"{{Width={Width}, Height={Height}}}";
	}

	public partial struct CGRect : IEquatable<CGRect>
	{
		public CGPoint Location;
		public CGSize Size;

		public static readonly CGRect Empty;

		public CGRect (CGPoint location, CGSize size) { Location = location; Size = size; }
		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height) : this (new CGPoint (x, y), new CGSize (width, height)) { }
		public CGRect (double x, double y, double width, double height) : this (new CGPoint (x, y), new CGSize (width, height)) { }
		public CGRect (float x, float y, float width, float height) : this (new CGPoint (x, y), new CGSize (width, height)) { }

		public nfloat X { get => Location.X; set => Location.X = value; }
		public nfloat Y { get => Location.Y; set => Location.Y = value; }
		public nfloat Width { get => Size.Width; set => Size.Width = value; }
		public nfloat Height { get => Size.Height; set => Size.Height = value; }
		public nfloat Left => X;
		public nfloat Right => X + Width;
		public nfloat Top => Y;
		public nfloat Bottom => Y + Height;
		public nfloat GetMinX () => (nfloat)Math.Min (X, X + Width);
		public nfloat GetMaxX () => (nfloat)Math.Max (X, X + Width);
		public nfloat GetMinY () => (nfloat)Math.Min (Y, Y + Height);
		public nfloat GetMaxY () => (nfloat)Math.Max (Y, Y + Height);
		public nfloat GetMidX () => X + Width / 2;
		public nfloat GetMidY () => Y + Height / 2;
		/// <summary>
		/// A negative width or height counts as empty here; CoreGraphics counts only a zero size or
		/// the null rectangle as empty.
		/// </summary>
		public bool IsEmpty => Width <= 0 || Height <= 0;

		public bool Contains (CGPoint p) => p.X >= GetMinX () && p.X < GetMaxX () && p.Y >= GetMinY () && p.Y < GetMaxY ();

		public static bool operator == (CGRect a, CGRect b) => a.Location == b.Location && a.Size == b.Size;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public bool Equals (CGRect other) => this == other;
		public override bool Equals (object obj) => obj is CGRect r && this == r;
		public override int GetHashCode () => HashCode.Combine (Location, Size);
		public override string ToString () => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
	}
}
