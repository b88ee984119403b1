namespace PhotoEraser.Mac
{
	using System;
	using System.Linq;
	using Foundation;
	using CoreGraphics;
	using ObjCRuntime;
	using AppKit;

	[Register ("PERCropSubpanelViewController")]
	public class PERCropSubpanelViewController : NSViewController
	{
		CropOrientation _cropOrientation;
		CropFormat _cropFormat;
		int _rotationAngle;

		public event EventHandler DoneActivated = (s, e) => {};
		public event EventHandler ImageModified = (s, e) => {};

		public event EventHandler<CropFormat> FormatChanged = delegate {};
		public event EventHandler<CropOrientation> OrientationChanged = delegate {};
		public event EventHandler<int> RotationAngleChanged = delegate {};

		// Called when created from unmanaged code
		public PERCropSubpanelViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERCropSubpanelViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public PERCropSubpanelViewController () : base ("PERCropSubpanelView", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
			DisplayingImageModel.Instance.AngleChanged += (_, angle) => {
				if (angle != RotationAngle) {
					RotationAngle = angle;
				}
			};
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			labelOrientation.StringValue = "Orientation".ForKey ();
			labelFormatMenu.StringValue = "Format".ForKey ();
			buttonDone.Title = "CROP".ForKey ();

			FormatMenu.Activated += OnFormatSelected;
			FormatMenu.RemoveAllItems ();
			FormatMenu.RemoveAllItems ();
			FormatMenu.AddItems (FormatItemsForOrientation (CropOrientation));

			switchPortraitOrientation.IsOn = true;
			switchPortraitOrientation.Switched += (sender, e) => {
				switchLandscapeOrientation.IsOn = !e;
				CropOrientation = CropOrientation.Portrait;
			};
			switchLandscapeOrientation.Switched += (sender, e) => {
				switchPortraitOrientation.IsOn = !e;
				CropOrientation = CropOrientation.Landscape;
			};

			angleStepper.FormatString = "{0}°";
			angleSlider.MinValue = angleStepper.MinValue = -180;
			angleSlider.MaxValue = angleStepper.MaxValue = 180;
			angleSlider.Activated += (sender, e) => {
				// Update with 1° steps
				angleStepper.Value = angleSlider.IntValue;
			};
			angleStepper.ValueChanged += (sender, e) => {
				angleSlider.IntValue = angleStepper.Value;
				DisplayingImageModel.Instance.Angle = angleStepper.Value;
				RotationAngleChanged (this, angleStepper.Value);
			};
			angleStepper.Value = 0;

			buttonDone.Activated += OnDone;

			DisplayingImageModel.Instance.CropFormatChanged += (s, e) => {
				FormatMenu.RemoveAllItems ();
				FormatMenu.AddItems (FormatItemsForOrientation (CropOrientation));
				FormatMenu.SelectItem (FormatItemsForOrientation (CropOrientation).First (m => m == GetFormatString (e)));
			};

			FormatMenu.SelectItem (FormatItemsForOrientation (CropOrientation).First (m => m == GetFormatString (CropFormat.Original)));
		}

		public CropOrientation CropOrientation {
			get { return _cropOrientation; }
			set {
				_cropOrientation = value;

				FormatMenu.RemoveAllItems ();
				FormatMenu.AddItems (FormatItemsForOrientation (CropOrientation));

				CropFormat = CropFormat.Custom;

				OrientationChanged (this, value);
			}
		}

		public CropFormat CropFormat {
			get { return _cropFormat; }
			set {
				_cropFormat = value;
				FormatChanged (this, value);
				DisplayingImageModel.Instance.CropFormat = value;
			}
		}

		public int RotationAngle {
			get { return _rotationAngle; }
			set {
				_rotationAngle = value;
				angleStepper.Value = value;
			}
		}

		string[] FormatItemsForOrientation (CropOrientation orientation)
		{
			var custom = "Custom".ForKey ();
			var original = "Original".ForKey ();

			switch (orientation) {
			case CropOrientation.Portrait:
				return new [] { custom, original, "1:1", "2:3", "3:4", "4:5", "5:7", "9:16" };
			default:
				return new [] { custom, original, "1:1", "3:2", "4:3", "5:4", "7:5", "16:9" };
			}
		}
			
		void OnFormatSelected (object sender, EventArgs args)
		{
			var title = FormatMenu.SelectedItem.Title;

			switch (title) {
			case "Original":
			case "Originale":
			case "Ursprunglig":
			case "Origineel":
				CropFormat = CropFormat.Original;
				break;
			case "Custom":
			case "Benutzerdefiniert":
			case "Personalizar":
			case "Personnaliser":
			case "Personalizzare":
			case "Egendefinert":
			case "Anpassad":
			case "Aangepast":
			case "Brugerdefineret":
				CropFormat = CropFormat.Custom;
				break;
			case "1:1":
				CropFormat = CropFormat.Format1_1;
				break;
			case "3:2":
				CropFormat = CropFormat.Format3_2;
				break;
			case "4:3":
				CropFormat = CropFormat.Format4_3;
				break;
			case "5:4":
				CropFormat = CropFormat.Format5_4;
				break;
			case "7:5":
				CropFormat = CropFormat.Format7_5;
				break;
			case "16:9":
				CropFormat = CropFormat.Format16_9;
				break;
			case "2:3":
				CropFormat = CropFormat.Format2_3;
				break;
			case "3:4":
				CropFormat = CropFormat.Format3_4;
				break;
			case "4:5":
				CropFormat = CropFormat.Format4_5;
				break;
			case "5:7":
				CropFormat = CropFormat.Format5_7;
				break;
			case "9:16":
				CropFormat = CropFormat.Format9_16;
				break;
			}
		}

		string GetFormatString (CropFormat format)
		{
			var custom = "Custom".ForKey ();
			var original = "Original".ForKey ();

			switch (format) {
			case CropFormat.Original:
				return original;
			case CropFormat.Format1_1:
				return "1:1";
			case CropFormat.Format3_2:
				return "3:2";
			case CropFormat.Format4_3:
				return "4:3";
			case CropFormat.Format5_4:
				return "5:4";
			case CropFormat.Format7_5:
				return "7:5";
			case CropFormat.Format16_9:
				return "16:9";
			case CropFormat.Format2_3:
				return "2:3";
			case CropFormat.Format3_4:
				return "3:4";
			case CropFormat.Format4_5:
				return "4:5";
			case CropFormat.Format5_7:
				return "5:7";
			case CropFormat.Format9_16:
				return "9:16";
			default:
				return custom;
			}
		}

		void OnDone (object sender, EventArgs e)
		{
			DoneActivated (this, EventArgs.Empty);
		}

		// Shortcut for accesssing the view
		new public PERCropSubpanelView View {
			get { return (PERCropSubpanelView)base.View; }
		}

		public void setFormatOption (CropFormat format) 
		{
			FormatMenu.SelectItem (FormatItemsForOrientation (CropOrientation).First (m => m == GetFormatString (format)));
		}

		public void setPortraitOption (bool isOn) 
		{
			switchPortraitOrientation.IsOn = isOn;
			switchLandscapeOrientation.IsOn = !isOn;
		}

		[Outlet]
		PERSlider angleSlider { get; set; }

		[Outlet]
		PERStepper angleStepper { get; set; }

		[Outlet]
		NSButton buttonCrop { get; set; }

		[Outlet]
		NSButton buttonDone { get; set; }

		[Outlet]
		NSPopUpButton FormatMenu { get; set; }

		[Outlet]
		NSTextField labelFormatMenu { get; set; }

		[Outlet]
		NSTextField labelOrientation { get; set; }

		[Outlet]
		PERSwitchButton switchLandscapeOrientation { get; set; }

		[Outlet]
		PERSwitchButton switchPortraitOrientation { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (angleSlider != null) {
				angleSlider.Dispose ();
				angleSlider = null;
			}

			if (angleStepper != null) {
				angleStepper.Dispose ();
				angleStepper = null;
			}

			if (buttonDone != null) {
				buttonDone.Dispose ();
				buttonDone = null;
			}

			if (FormatMenu != null) {
				FormatMenu.Dispose ();
				FormatMenu = null;
			}

			if (labelFormatMenu != null) {
				labelFormatMenu.Dispose ();
				labelFormatMenu = null;
			}

			if (labelOrientation != null) {
				labelOrientation.Dispose ();
				labelOrientation = null;
			}

			if (switchLandscapeOrientation != null) {
				switchLandscapeOrientation.Dispose ();
				switchLandscapeOrientation = null;
			}

			if (switchPortraitOrientation != null) {
				switchPortraitOrientation.Dispose ();
				switchPortraitOrientation = null;
			}

			if (buttonCrop != null) {
				buttonCrop.Dispose ();
				buttonCrop = null;
			}
		}
	}
}
