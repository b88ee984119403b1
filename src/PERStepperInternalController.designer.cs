using Foundation;

namespace PhotoEraser.Mac
{
	partial class PERStepperInternalController
	{
		[Outlet]
		AppKit.NSBox box { get; set; }

		[Outlet]
		AppKit.NSButton stepperArrowDown { get; set; }

		[Outlet]
		AppKit.NSButton stepperArrowUp { get; set; }

		[Outlet]
		AppKit.NSTextField textField { get; set; }

		[Action ("stepperArrowDownClicked:")]
		partial void stepperArrowDownClicked (NSObject sender);

		[Action ("stepperArrowUpClicked:")]
		partial void stepperArrowUpClicked (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (box != null) {
				box.Dispose ();
				box = null;
			}

			if (textField != null) {
				textField.Dispose ();
				textField = null;
			}

			if (stepperArrowUp != null) {
				stepperArrowUp.Dispose ();
				stepperArrowUp = null;
			}

			if (stepperArrowDown != null) {
				stepperArrowDown.Dispose ();
				stepperArrowDown = null;
			}
		}
	}
}
