/*
 * A nib-loaded modal window in which the user enters a custom width:height ratio through text
 * fields and steppers that keep each other in sync. OK reduces the pair by its greatest common
 * divisor, adds it to the crop tool's option list, reloads the ratio combo box to select the
 * returned index, sets the crop tool's ratio and requests a redraw. OK, Cancel and closing the
 * window all stop the modal session. The controller loads the window from the PERCustomCropWindow
 * nib and exposes it with its own type.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    [Register("PERCustomCropWindow")]
	public class PERCustomCropWindow : NSWindow
	{
		#region Constructors

        public PERCustomCropWindow(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public PERCustomCropWindow (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Outlets are connected only once the nib has loaded, so UI setup and event wiring happen
		/// here rather than in the constructors.
		/// </summary>
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			setUpUI();
			setUpEvents();
		}

		#endregion


		void	willClose(NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}


		#region SetUp

		void setUpUI()
		{
			widthTextField.StringValue = "1";
			heightTextField.StringValue = "1";
			// Both steppers run from 1 to 10000 and start at 1, matching the initial text "1".
			widthStepper.MinValue = 1;
			widthStepper.MaxValue = 10000;
			widthStepper.IntValue = (int)widthStepper.MinValue;
			heightStepper.MinValue = 1;
			heightStepper.MaxValue = 10000;
			heightStepper.IntValue = (int)heightStepper.MinValue;
		}

		void setUpEvents()
		{
			okButton.Activated += new EventHandler(OkButton_Activated);
			cancelButton.Activated += new EventHandler(CancelButton_Activated);

			widthStepper.Activated += new EventHandler(WidthStepper_Activated);
			heightStepper.Activated += new EventHandler(HeightStepper_Activated);
			widthTextField.Changed += WidthTextField_Changed;
			heightTextField.Changed += HeightTextField_Changed;
			// Closing by the title bar ends the modal session as OK and Cancel do.
			NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillCloseNotification, willClose, this);
		}

		#endregion

		#region Private Methods

		void WidthTextField_Changed(object sender, EventArgs e)
		{
			// This is a digit-only scan. An empty string passes the scan and is handled below.
			bool hasOnlyDigits = true;
			char[] widthChars = widthTextField.StringValue.ToCharArray();
			for (int i = 0; i < widthChars.Length; i++)
			{
				if (widthChars[i] < '0' || widthChars[i] > '9') {
					hasOnlyDigits = false;
					break;
				}
			}
			if (widthTextField.StringValue.Equals (string.Empty)) {
				widthTextField.StringValue = widthStepper.MinValue.ToString();
			} else if (widthTextField.StringValue.Length > 5) {
				widthTextField.StringValue = widthStepper.MaxValue.ToString();
			}
			// The digit test is applied after the length test, so "abcdef" ends up as the minimum,
			// 1.
			if (!hasOnlyDigits) {
				widthTextField.StringValue = widthStepper.MinValue.ToString();
			}
			// By now the text is non-empty digits of at most five characters, so int.Parse gets a
			// value that fits in an int.
			widthStepper.IntValue = int.Parse(widthTextField.StringValue);
		}

		void HeightTextField_Changed(object sender, EventArgs e)
		{
			// Mirrors the width handler for the height field and stepper.
			bool hasOnlyDigits = true;
			char[] heightChars = heightTextField.StringValue.ToCharArray();
			for (int i = 0; i < heightChars.Length; i++)
			{
				if (heightChars[i] < '0' || heightChars[i] > '9') {
					hasOnlyDigits = false;
					break;
				}
			}
			if (heightTextField.StringValue.Equals (string.Empty)) {
				heightTextField.StringValue = heightStepper.MinValue.ToString();
			} else if (heightTextField.StringValue.Length > 5) {
				heightTextField.StringValue = heightStepper.MaxValue.ToString();
			}
			if (!hasOnlyDigits) {
				heightTextField.StringValue = heightStepper.MinValue.ToString();
			}
			heightStepper.IntValue = int.Parse(heightTextField.StringValue);
		}

		void WidthStepper_Activated(object sender, EventArgs e)
		{
			// Stepper changes are copied back to the text field so the two stay in sync.
			widthTextField.StringValue = widthStepper.StringValue;
		}

		void HeightStepper_Activated(object sender, EventArgs e)
		{
			heightTextField.StringValue = heightStepper.StringValue;
		}

		void CancelButton_Activated(object sender, EventArgs e)
		{
			Close ();
			NSApplication.SharedApplication.StopModal();
		}

		void OkButton_Activated(object sender, EventArgs e)
		{
			PERImageDrawingView perImageDrawingView = PERImageDrawingView.sharedObject ();
			// The pair is reduced before storage. For example, 1920 and 1080 have a GCD of 120,
			// giving a 16:9 option.
			int gcd = getGCD (widthStepper.IntValue, heightStepper.IntValue);
			int width = widthStepper.IntValue / gcd;
			int height = heightStepper.IntValue / gcd;
			// Add returns either the new index or an existing one, and the combo box is reloaded
			// to select it.
			var indexToSelect = perImageDrawingView.CropTool.CropOptionList.Add (new PERCropOption (width, height, null));
			PERCropSubViewController.sharedObject ().ReloadAspectRatioComboBox (indexToSelect);
			// The unreduced values are used here, but the ratio is the same as the stored reduced
			// one.
			perImageDrawingView.CropTool.AspectRatio = (widthStepper.DoubleValue) / (heightStepper.DoubleValue);
			perImageDrawingView.NeedsDisplay = true;
			Close ();
			NSApplication.SharedApplication.StopModal();
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Trial division up to the larger input. For example, (4,6) keeps i=1 and then i=2, giving
		/// 2. The steppers' minimum of 1 keeps both inputs nonzero.
		/// </summary>
		int getGCD(int width, int height)
		{
			int gcd = 1;
			for (int i = 1; i <= width || i <= height; i++)
			{
				if (width % i == 0 && height % i == 0) {
					gcd = i;
				}
			}
			return gcd;
		}
		#endregion

		#region Private Variables

		[Outlet("bottomBarView")]
		NSView bottomBarView { get; set; }

		[Outlet("cancelButton")]
		NSButton cancelButton { get; set; }

		[Outlet("heightStepper")]
		NSStepper heightStepper { get; set; }

		[Outlet("heightTextField")]
		NSTextField heightTextField { get; set; }

		[Outlet("okButton")]
		NSButton okButton { get; set; }

		[Outlet("widthStepper")]
		NSStepper widthStepper { get; set; }

		[Outlet("widthTextField")]
		NSTextField widthTextField { get; set; }

		#endregion
		/// <summary>
		/// Disposes each outlet and sets it to null.
		/// </summary>
		private void ReleaseDesignerOutlets()
		{
			if (widthTextField != null) {
				widthTextField.Dispose ();
				widthTextField = null;
			}

			if (widthStepper != null) {
				widthStepper.Dispose ();
				widthStepper = null;
			}

			if (heightTextField != null) {
				heightTextField.Dispose ();
				heightTextField = null;
			}

			if (heightStepper != null) {
				heightStepper.Dispose ();
				heightStepper = null;
			}

			if (okButton != null) {
				okButton.Dispose ();
				okButton = null;
			}

			if (cancelButton != null) {
				cancelButton.Dispose ();
				cancelButton = null;
			}

			if (bottomBarView != null) {
				bottomBarView.Dispose ();
				bottomBarView = null;
			}
		}
	}

    [Register("PERCustomCropWindowController")]
	public class PERCustomCropWindowController : NSWindowController
	{
		#region Constructors

        public PERCustomCropWindowController(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public PERCustomCropWindowController (NSCoder coder) : base (coder)
		{
		}
		
		/// <summary>
		/// Loads the window from the nib named PERCustomCropWindow.
		/// </summary>
		public PERCustomCropWindowController () : base ("PERCustomCropWindow")
		{
		}

		public override void AwakeFromNib() 
		{
			base.AwakeFromNib();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Hides the base Window and casts it, so callers get the custom window type directly.
		/// </summary>
		public new PERCustomCropWindow Window{
			get {
				return (PERCustomCropWindow)base.Window;
			}
		}
		#endregion
	}
}
