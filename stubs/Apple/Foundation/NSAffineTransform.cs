// Stand-in for Apple's Foundation NSAffineTransform: the steps are kept and Concat applies them to the
// current graphics context in the same order, which composes the same matrix.
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;

namespace Foundation
{
	public partial class NSAffineTransform
	{
		readonly List<Action<CGContext>> steps = new List<Action<CGContext>> ();

		public void Translate (nfloat deltaX, nfloat deltaY) => steps.Add (c => c.TranslateCTM (deltaX, deltaY));

		public void RotateByDegrees (nfloat angle) => steps.Add (c => c.RotateCTM ((nfloat)(angle * Math.PI / 180)));

		public void Concat ()
		{
			var context = NSGraphicsContext.CurrentContext?.CGContext;
			if (context != null)
				foreach (var step in steps)
					step (context);
		}
	}
}
