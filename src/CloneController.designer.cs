namespace PhotoEraser.Mac
{
	using System;
	using Foundation;
	using CoreGraphics;
	using ObjCRuntime;
	using AppKit;

	[Register ("PERCloneSubpanelView")]
	public class PERCloneSubpanelView : NSView
	{
		// Called when created from unmanaged code
		public PERCloneSubpanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERCloneSubpanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		void Initialize ()
		{
		}
	}

	[Register ("PERCloneSubpanelViewController")]
	public class PERCloneSubpanelViewController : NSViewController
	{
		public event EventHandler ImageModified = (s, e) => {};
		public event EventHandler SetOriginClicked = (s, e) => {};
		public event EventHandler DoneActivated = (s, e) => {};
		public event EventHandler CheckBoxAlignedActivated = (s, e) => {};

		// Called when created from unmanaged code
		public PERCloneSubpanelViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERCloneSubpanelViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public PERCloneSubpanelViewController () : base ("PERCloneSubpanelView", NSBundle.MainBundle)
		{
			Initialize ();
		}
		
		void Initialize ()
		{
		}

		public int BrushSize {
			get { return StepperBrushSize.Value; }
		}
		public int Feather {
			get { return StepperFeather.Value; }
		}

		public event EventHandler<int> BrushSizeChanged = (s, e) => {};
		public event EventHandler<int> FeatherChanged = (s, e) => {};

		// Shortcut for accesssing the view
		new public PERCloneSubpanelView View {
			get { return (PERCloneSubpanelView)base.View; }
		}



		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// Set localized strings
			tfCloneSourcePoint.StringValue = "Source Point".ForKey ();
			tfCloneBrushSize.StringValue = "Brush Size".ForKey ();
			tfCloneFeather.StringValue = "Feather".ForKey ();
			tfCloneAligned.StringValue = "Aligned".ForKey ();
			ButtonDone.Title = "Done".ForKey ();

			StepperBrushSize.FormatString = "{0}px";
			StepperFeather.FormatString = "{0}%";

			SliderBrushSize.Activated += (sender, e) => {
				UpdateStepper (SliderBrushSize, StepperBrushSize);
				BrushSizeChanged (this, StepperBrushSize.Value);
			};
			StepperBrushSize.ValueChanged += (sender, e) => {
				UpdateSlider (StepperBrushSize, SliderBrushSize);
				BrushSizeChanged (this, StepperBrushSize.Value);
			};
			SliderFeather.Activated += (sender, e) => {
				UpdateStepper (SliderFeather, StepperFeather);
				FeatherChanged (this, StepperFeather.Value);
			};
			StepperFeather.ValueChanged += (sender, e) => {
				UpdateSlider (StepperFeather, SliderFeather);
				FeatherChanged (this, StepperFeather.Value);
			};

			SliderBrushSize.MinValue = StepperBrushSize.Value = StepperBrushSize.MinValue = 1; 	
			SliderBrushSize.MaxValue = StepperBrushSize.MaxValue = 250; 
			StepperBrushSize.Value = 30;

			SliderFeather.MinValue = StepperFeather.Value = StepperFeather.MinValue = 1; 	
			SliderFeather.MaxValue = StepperFeather.MaxValue = 100; 
			StepperFeather.Value = 1;

			ButtonSourcePoint.IsOn = false;
			ButtonSourcePoint.Switched += ActivateOriginModeDefiningMode;
			ButtonDone.Activated += DoneButtonActivated;
			CheckBoxAligned.Activated += CheckBoxAligned_Activated;
		}

		public CGRect RelativeBrushSliderMidPoint (NSView relativePositionView)
		{
			return SliderMidPointVIew.Superview.ConvertRectToView (SliderMidPointVIew.Frame, relativePositionView);
		}

		void UpdateStepper (PERSlider slider, PERStepper stepper)
		{
			stepper.Value = slider.IntValue;
		}
		void UpdateSlider (PERStepper stepper, PERSlider slider)
		{
			slider.IntValue = stepper.Value;
		}

	    void ActivateOriginModeDefiningMode (object sender, bool e)
	    {
	        ButtonSourcePoint.IsOn = false;
	        SetOriginClicked (this, EventArgs.Empty);
	    }
		void DoneButtonActivated (object sender, EventArgs e)
		{
			DoneActivated (this, EventArgs.Empty);
		}
		void CheckBoxAligned_Activated (object sender, EventArgs e)
		{
			CheckBoxAlignedActivated (sender, EventArgs.Empty);
		}

		[Outlet]
		NSButton ButtonDone { get; set; }

		[Outlet]
		PERSwitchButton ButtonSourcePoint { get; set; }

		[Outlet]
		NSButton CheckBoxAligned { get; set; }

		[Outlet]
		PERSlider SliderBrushSize { get; set; }

		[Outlet]
		PERSlider SliderFeather { get; set; }

		[Outlet]
		NSView SliderMidPointVIew { get; set; }

		[Outlet]
		PERStepper StepperBrushSize { get; set; }

		[Outlet]
		PERStepper StepperFeather { get; set; }

		[Outlet]
		NSTextField tfCloneAligned { get; set; }

		[Outlet]
		NSTextField tfCloneBrushSize { get; set; }

		[Outlet]
		NSTextField tfCloneFeather { get; set; }

		[Outlet]
		NSTextField tfCloneSourcePoint { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (ButtonDone != null) {
				ButtonDone.Dispose ();
				ButtonDone = null;
			}

			if (ButtonSourcePoint != null) {
				ButtonSourcePoint.Dispose ();
				ButtonSourcePoint = null;
			}

			if (CheckBoxAligned != null) {
				CheckBoxAligned.Dispose ();
				CheckBoxAligned = null;
			}

			if (SliderBrushSize != null) {
				SliderBrushSize.Dispose ();
				SliderBrushSize = null;
			}

			if (SliderFeather != null) {
				SliderFeather.Dispose ();
				SliderFeather = null;
			}

			if (SliderMidPointVIew != null) {
				SliderMidPointVIew.Dispose ();
				SliderMidPointVIew = null;
			}

			if (StepperBrushSize != null) {
				StepperBrushSize.Dispose ();
				StepperBrushSize = null;
			}

			if (StepperFeather != null) {
				StepperFeather.Dispose ();
				StepperFeather = null;
			}

			if (tfCloneAligned != null) {
				tfCloneAligned.Dispose ();
				tfCloneAligned = null;
			}

			if (tfCloneBrushSize != null) {
				tfCloneBrushSize.Dispose ();
				tfCloneBrushSize = null;
			}

			if (tfCloneFeather != null) {
				tfCloneFeather.Dispose ();
				tfCloneFeather = null;
			}

			if (tfCloneSourcePoint != null) {
				tfCloneSourcePoint.Dispose ();
				tfCloneSourcePoint = null;
			}
		}
	}
}
