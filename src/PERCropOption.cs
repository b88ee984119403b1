/*
 * A crop aspect-ratio option for NSCoding. It holds a width:height pair, a display name and a
 * lazily drawn preview icon. Only the two ratio numbers are encoded, so decoding rebuilds the name
 * through Initialize, and a custom name does not survive archiving. Copy, by contrast, keeps the
 * current name.
 */
using System;
using AppKit;
using CoreGraphics;

using Foundation;
// ReSharper disable once CheckNamespace
namespace PhotoEraser.Mac
{
	public class PERCropOption : NSCoding
	{
		int _aspectRatioWidth;
		int _aspectRatioHeight;
		string _name;
		NSImage _image;

		string WIDTH_KEY = "PERCropOption_WIDTH_KEY";
		string HEIGHT_KEY = "PERCropOption_HEIGHT_KEY";

		public PERCropOption(int aspectRatioWidth, int aspectRatioHeight, string name = null)
		{
			_aspectRatioWidth = aspectRatioWidth;
			_aspectRatioHeight = aspectRatioHeight;
			_name = name;
			Initialize();
		}

		[Export ("initWithCoder:")]
		public PERCropOption(NSCoder coder)
		{
			_aspectRatioWidth = coder.DecodeInt(WIDTH_KEY);
			_aspectRatioHeight = coder.DecodeInt(HEIGHT_KEY);
			_name = null;
			Initialize();
		}

		private void Initialize()
		{
			if (null == _name)
			{
				// A pair whose integer quotient is -1, such as -1 by 1, gets the localized "Free"
				// name. Other pairs read like "4 X 3". A height of 0 skips the division and also
				// uses the numeric form.
				if (_aspectRatioHeight != 0 && (_aspectRatioWidth / _aspectRatioHeight) == -1)
				{
					_name = "Free".ForKey();
				}
				else
				{
					_name = String.Format ("{0} X {1}", _aspectRatioWidth, _aspectRatioHeight);
				}
			}
		}

		private void createImage()
		{
			int width = 45;
			// Integer division shapes the icon. At width 45, a 4:3 ratio gives 11 × 3 = 33, and
			// 16:9 gives 2 × 9 = 18.
			int height = (width / _aspectRatioWidth) * _aspectRatioHeight;
			_image = new NSImage (new CGSize (width, height));
			_image.LockFocus ();
			NSBezierPath path = new NSBezierPath ();

			CGRect imgRect = CGRect.FromLTRB (0, 0, width, height);
			path.AppendPathWithRect (imgRect);
			path.MoveTo (new CGPoint(0, 0));
			path.LineTo (new CGPoint(width, height));
			path.MoveTo (new CGPoint(0, height));
			path.LineTo (new CGPoint(width, 0));

			NSColor.White.SetStroke ();
			path.LineWidth = 3f;
			path.Stroke ();

			_image.UnlockFocus ();
		}

		/// <summary>
		/// The icon is drawn on first access and then cached. It is a white rectangle outline with
		/// both diagonals.
		/// </summary>
		public NSImage Image
		{
			get {
				if (_image == null)
					createImage ();
				return _image;
			}
		}

		public string Name
		{
			get { return _name; }
		}

		public override void  EncodeTo(NSCoder encoder)
		{
 			encoder.Encode(_aspectRatioWidth, WIDTH_KEY);
			encoder.Encode(_aspectRatioHeight, HEIGHT_KEY);
		}

		public override string  ToString()
		{
			return String.Format("{0}", Name);
		}

		public override NSObject Copy ()
		{
			return new PERCropOption (_aspectRatioWidth, _aspectRatioHeight, _name);
		}

		public double AspectRatio
		{
			get
			{
				try
				{
					return (double)_aspectRatioWidth / (double)_aspectRatioHeight;
				}
				catch (Exception)
				{
					return 1.0;
				}
			}
		}
	}
}
