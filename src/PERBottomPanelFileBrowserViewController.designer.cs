namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using AppKit;

	[Register ("PERBottomPanelFileBrowserView")]
	public class PERBottomPanelFileBrowserView : NSView
	{
		public PERBottomPanelFileBrowserView (IntPtr handle) : base (handle)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}

	[Register ("PERBottomPanelFileBrowserViewController")]
	public class PERBottomPanelFileBrowserViewController : NSViewController
	{
		// Called when created from unmanaged code
		public PERBottomPanelFileBrowserViewController (IntPtr handle) : base (handle)
		{
		}

		[Outlet]
		NSButton fileBackButton { get; set; }

		[Outlet]
		NSButton fileForwardButton { get; set; }

		[Outlet]
		NSButton fileUpButton { get; set; }

		[Outlet]
		NSTextField pathLabel { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (fileBackButton != null) {
				fileBackButton.Dispose ();
				fileBackButton = null;
			}

			if (fileForwardButton != null) {
				fileForwardButton.Dispose ();
				fileForwardButton = null;
			}

			if (fileUpButton != null) {
				fileUpButton.Dispose ();
				fileUpButton = null;
			}

			if (pathLabel != null) {
				pathLabel.Dispose ();
				pathLabel = null;
			}
		}
	}
}
