using Foundation;

namespace PhotoEraser.Mac
{
	partial class RecentFileBrowserInternalItemViewController
	{
		[Outlet]
		AppKit.NSView background { get; set; }

		[Outlet]
		AppKit.NSBox box { get; set; }

		[Outlet]
		AppKit.NSButton expandImageInfoBtn { get; set; }

		[Outlet]
		AppKit.NSView expandImageInfoBtnBackground { get; set; }

		[Outlet]
		AppKit.NSTextField fileinfo { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint fileInfoHeight { get; set; }

		[Outlet]
		AppKit.NSTextField filename { get; set; }

		[Outlet]
		AppKit.NSImageView image { get; set; }

		[Outlet]
		AppKit.NSView imageInfoContainer { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (background != null) {
				background.Dispose ();
				background = null;
			}

			if (box != null) {
				box.Dispose ();
				box = null;
			}

			if (expandImageInfoBtn != null) {
				expandImageInfoBtn.Dispose ();
				expandImageInfoBtn = null;
			}

			if (expandImageInfoBtnBackground != null) {
				expandImageInfoBtnBackground.Dispose ();
				expandImageInfoBtnBackground = null;
			}

			if (fileinfo != null) {
				fileinfo.Dispose ();
				fileinfo = null;
			}

			if (fileInfoHeight != null) {
				fileInfoHeight.Dispose ();
				fileInfoHeight = null;
			}

			if (filename != null) {
				filename.Dispose ();
				filename = null;
			}

			if (image != null) {
				image.Dispose ();
				image = null;
			}

			if (imageInfoContainer != null) {
				imageInfoContainer.Dispose ();
				imageInfoContainer = null;
			}
		}
	}
}
