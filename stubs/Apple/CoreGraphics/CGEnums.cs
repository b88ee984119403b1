// Stand-in for Apple's CoreGraphics: the enums the program passes, with Apple's values.
using System;

namespace CoreGraphics
{
	public enum CGLineCap { Butt, Round, Square }

	public enum CGLineJoin { Miter, Round, Bevel }

	public enum CGPathDrawingMode { Fill, EOFill, Stroke, FillStroke, EOFillStroke }

	public enum CGInterpolationQuality { Default, None, Low, High, Medium }

	/// <summary>
	/// Only three of Apple's blend modes exist here, with Apple's numbers.
	/// </summary>
	public enum CGBlendMode { Normal = 0, Clear = 16, DestinationAtop = 24 }

	public enum CGImageAlphaInfo { None, PremultipliedLast, PremultipliedFirst, Last, First, NoneSkipLast, NoneSkipFirst, Only }

	[Flags]
	public enum CGBitmapFlags { None, PremultipliedLast, PremultipliedFirst, Last, First, NoneSkipLast, NoneSkipFirst, Only }

	[Flags]
	public enum CGGradientDrawingOptions { None = 0, DrawsBeforeStartLocation = 1, DrawsAfterEndLocation = 2 }
}
