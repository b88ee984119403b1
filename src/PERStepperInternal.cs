/*
 * The view class for the "PERStepperInternal" nib. Its constructors and AwakeFromNib add nothing
 * to the base view, and all stepper behavior lives in PERStepperInternalController.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("PERStepperInternal")]
	public partial class PERStepperInternal : NSView
	{
		#region Constructors

		public PERStepperInternal (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PERStepperInternal (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		#endregion
	}
}
