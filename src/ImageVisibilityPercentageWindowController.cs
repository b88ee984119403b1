using System;

using AppKit;
using Foundation;

namespace PhotoEraser.Mac {
	[Register("ImageVisibilityPercentageWindowController")]
	public class ImageVisibilityPercentageWindowController : NSWindowController {
		#region Constructors
		// Called when created from unmanaged code
		public ImageVisibilityPercentageWindowController (IntPtr handle) : base (handle)
		{
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public ImageVisibilityPercentageWindowController (NSCoder coder) : base (coder)
		{
		}

		// Call to load from the XIB/NIB file
		public ImageVisibilityPercentageWindowController () : base ("ImageVisibilityPercentageWindow")
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}
		//strongly typed window accessor
		public new ImageVisibilityPercentageWindow Window {
			get {
				// The cast holds only while the nib's window is an
				// ImageVisibilityPercentageWindow.
				return (ImageVisibilityPercentageWindow)base.Window;
			}
		}

		void ReleaseDesignerOutlets ()
		{
		}
		#endregion
	}
}
