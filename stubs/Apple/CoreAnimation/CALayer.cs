// Stand-in for Apple's CoreAnimation CALayer and CAGradientLayer: plain objects keeping their state.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
	public partial class CALayer
	{
		readonly List<CALayer> sublayers = new List<CALayer> ();

		public CGColor BackgroundColor { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
		public CGRect Frame { get; set; }
		/// <summary>
		/// The bounds origin is always zero here, unlike Core Animation, where it is stored
		/// separately.
		/// </summary>
		public CGRect Bounds {
			get => new CGRect (CGPoint.Empty, Frame.Size);
			set => Frame = new CGRect (Frame.Location, value.Size);
		}
		public CALayer SuperLayer { get; private set; }

		public void AddSublayer (CALayer layer)
		{
			layer.RemoveFromSuperLayer ();
			sublayers.Add (layer);
			layer.SuperLayer = this;
		}

		public void RemoveFromSuperLayer ()
		{
			SuperLayer?.sublayers.Remove (this);
			SuperLayer = null;
		}
	}

	public partial class CAGradientLayer
	{
		public CGColor[] Colors { get; set; }
	}
}
