namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using AppKit;

	[Register ("PERCropSubpanelView")]
	public class PERCropSubpanelView : NSView
	{
		// Called when created from unmanaged code
		public PERCropSubpanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERCropSubpanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
