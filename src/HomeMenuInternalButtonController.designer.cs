using Foundation;

namespace PhotoEraser.Mac
{
	partial class HomeMenuInternalButtonController
	{
		[Outlet]
		AppKit.NSButton button { get; set; }

		[Outlet]
		AppKit.NSBox linePrimary { get; set; }

		[Outlet]
		AppKit.NSBox lineSecondary { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (button != null) {
				button.Dispose ();
				button = null;
			}

			if (linePrimary != null) {
				linePrimary.Dispose ();
				linePrimary = null;
			}

			if (lineSecondary != null) {
				lineSecondary.Dispose ();
				lineSecondary = null;
			}
		}
	}
}
