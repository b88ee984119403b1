/*
 * Builds the Select & Erase side panel: five switch buttons pick the marking tool, a slider and a
 * stepper set the brush size, and an Erase button reports when the user asks to erase. The
 * controller neither marks nor erases; it hands the user's choices out through its events, and
 * learns whether a selection exists only from the ButtonChangeStateNotification that other code
 * posts. All wiring happens in AwakeFromNib, once the nib has filled the outlets, and it ends by
 * choosing the brush tool and restoring the brush size saved in PERSettings, so a size set once
 * comes back the next time the panel loads.
 */
namespace PhotoEraser.Mac
{
	using System;
	using System.Collections.Generic;
	using Foundation;
	using CoreGraphics;
	using AppKit;

	/// <summary>
	/// Registered with the Objective-C runtime under the class name the nib refers to, so loading
	/// the nib creates this class through one of the two constructors below.
	/// </summary>
	[Register ("PERSelectEraseSubpanelView")]
	public class PERSelectEraseSubpanelView : NSView
	{
		// Called when created from unmanaged code
		public PERSelectEraseSubpanelView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERSelectEraseSubpanelView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}

	/// <summary>
	/// Owns the panel's controls; its three constructors cover creation from native code, from an
	/// archived nib and by loading the PERSelectEraseSubpanelView nib from the main bundle.
	/// </summary>
	[Register ("PERSelectEraseSubpanelViewController")]
	public class PERSelectEraseSubpanelViewController : NSViewController
	{
		/// <summary>
		/// Posted with NSNumber 1 when a selection exists and 0 when none does; the Erase button
		/// follows it.
		/// </summary>
		public static string kButtonChangeStateNotification = "ButtonChangeStateNotification";

		/// <summary>
		/// Read and written only through SelectedTool, whose setter also keeps the buttons and
		/// listeners in step with it.
		/// </summary>
		SelectEraseInternalViewController.SelectEraseTool _selectedTool;
		/// <summary>
		/// Built in AwakeFromNib; SelectedTool's setter walks this map, so the setter must not run
		/// before AwakeFromNib has filled it.
		/// </summary>
		Dictionary<SelectEraseInternalViewController.SelectEraseTool, PERSwitchButton> _toolButtons;

		/// <summary>
		/// Every event starts with an empty handler, so it can be raised without a null check even
		/// when no one has subscribed.
		/// </summary>
		public event EventHandler ImageModified = (s, e) => {};
		/// <summary>
		/// Raised by the Erase button; the owner of the panel does the erasing.
		/// </summary>
		public event EventHandler DoneActivated = (s, e) => {};
		public event EventHandler<SelectEraseInternalViewController.SelectEraseTool> SelectEraseToolChanged = (s, e) => {};
		/// <summary>
		/// Carries the new size in pixels, kept between 1 and 250 by the ranges set in
		/// AwakeFromNib.
		/// </summary>
		public event EventHandler<int> BrushSizeChanged = (s, e) => {};

		// Called when created from unmanaged code
		public PERSelectEraseSubpanelViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERSelectEraseSubpanelViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Call to load from the XIB/NIB file
		public PERSelectEraseSubpanelViewController () : base ("PERSelectEraseSubpanelView", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		// Shortcut for accesssing the view
		new public PERSelectEraseSubpanelView View {
			// Casts the loaded view, so a nib whose root view is of another class makes this
			// getter throw.
			get { return (PERSelectEraseSubpanelView)base.View; }
		}

		/// <summary>
		/// Setting a tool lights its button only and raises SelectEraseToolChanged.
		/// </summary>
		public SelectEraseInternalViewController.SelectEraseTool SelectedTool {
			get { return _selectedTool; }
			// Private, so only the tool buttons' Switched handlers and AwakeFromNib can change the
			// tool.
			private set {
				_selectedTool = value;
				// Example: choosing RectangleSelect sets that button's IsOn to true and the other
				// four to false, so exactly one button is lit.
				foreach (var pair in _toolButtons)
					pair.Value.IsOn = pair.Key == value;
				// Raised on every assignment, even when the tool is the one already chosen.
				SelectEraseToolChanged (this, value);
			}
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			tfBrushSize.StringValue = "Brush Size".ForKey ();
			ButtonErase.Title = "Erase".ForKey ();

			_toolButtons = new Dictionary<SelectEraseInternalViewController.SelectEraseTool, PERSwitchButton> {
				{ SelectEraseInternalViewController.SelectEraseTool.BrushSelect, ButtonBrushSelect },
				{ SelectEraseInternalViewController.SelectEraseTool.BrushErase, ButtonBrushErase },
				{ SelectEraseInternalViewController.SelectEraseTool.RectangleSelect, ButtonRectangleSelect },
				{ SelectEraseInternalViewController.SelectEraseTool.PolygonSelect, ButtonPolygonSelect },
				{ SelectEraseInternalViewController.SelectEraseTool.CurveSelect, ButtonCurveSelect },
			};
			ButtonBrushSelect.Image = ImageResource.SharedInstance ().BRUSH_ICON;
			ButtonBrushErase.Image = ImageResource.SharedInstance ().FIX_ICON;
			ButtonRectangleSelect.Image = ImageResource.SharedInstance ().LASSO_RECTANGLE_ICON;
			ButtonPolygonSelect.Image = ImageResource.SharedInstance ().LASSO_POLYGON_ICON;
			ButtonCurveSelect.Image = ImageResource.SharedInstance ().LASSO_FREE_ICON;
			// Each button's Switched handler assigns its own tool through the setter, which lights
			// that button and turns the other four off.
			foreach (var pair in _toolButtons) {
				var tool = pair.Key;
				pair.Value.Switched += (sender, e) => SelectedTool = tool;
			}
			// Runs after the map and the handlers are in place; the SelectEraseToolChanged it
			// raises goes only to handlers attached before the nib woke.
			SelectedTool = SelectEraseInternalViewController.SelectEraseTool.BrushSelect;

			// The stepper carries the value: the slider only moves it, and every change is saved.
			StepperBrushSize.FormatString = "{0}px";
			// Slider and stepper get the same range, so a value moved between them needs no
			// clamping here.
			SliderBrushSize.MinValue = StepperBrushSize.MinValue = 1;
			SliderBrushSize.MaxValue = StepperBrushSize.MaxValue = 250;
			// The slider only copies its value into the stepper; saving the size and raising
			// BrushSizeChanged are left to the stepper's handler below.
			SliderBrushSize.Activated += (sender, e) => {
				StepperBrushSize.Value = SliderBrushSize.IntValue;
			};
			// Example: the stepper's up arrow taking 8 to 9 moves the slider to 9, saves 9 under
			// BrushSliderValueKey, writes the settings out and raises BrushSizeChanged with 9.
			StepperBrushSize.ValueChanged += (sender, e) => {
				SliderBrushSize.IntValue = StepperBrushSize.Value;
				PERSettings.SharedInstance.SetInt (StepperBrushSize.Value, PERSettings.SharedInstance.BrushSliderValueKey);
				PERSettings.SharedInstance.Synchronize ();
				BrushSizeChanged (this, StepperBrushSize.Value);
			};
			// Comes after the ValueChanged handler is attached, so the restored size takes the
			// same path as a size the user picks.
			StepperBrushSize.Value = (int)PERSettings.SharedInstance.IntForKey (PERSettings.SharedInstance.BrushSliderValueKey);

			// Nothing is selected until the mask view reports a selection.
			ButtonErase.Enabled = false;
			ButtonErase.Activated += (sender, e) => DoneActivated (this, EventArgs.Empty);
			// Any poster of this name turns Erase on or off; its object must be an NSNumber, as
			// OnButtonChangeState casts it.
			NSNotificationCenter.DefaultCenter.AddObserver (new NSString (kButtonChangeStateNotification), OnButtonChangeState);
		}

		/// <summary>
		/// Returns the frame of SliderMidPointView converted from its superview's coordinates into
		/// those of relativePositionView; a null view converts it into window coordinates, as
		/// ConvertRectToView does in AppKit.
		/// </summary>
		public CGRect RelativeBrushSliderMidPoint (NSView relativePositionView)
		{
			return SliderMidPointView.Superview.ConvertRectToView (SliderMidPointView.Frame, relativePositionView);
		}

		void OnButtonChangeState (NSNotification notification)
		{
			// A nonzero number enables Erase and zero disables it; an object that is not an
			// NSNumber makes the cast throw.
			ButtonErase.Enabled = (bool)((NSNumber)notification.Object);
		}

		/// <summary>
		/// The outlets below are set from the nib before AwakeFromNib runs, which is why every use
		/// of them sits there or later.
		/// </summary>
		[Outlet]
		PERSwitchButton ButtonBrushSelect { get; set; }

		[Outlet]
		PERSwitchButton ButtonBrushErase { get; set; }

		[Outlet]
		PERSwitchButton ButtonRectangleSelect { get; set; }

		[Outlet]
		PERSwitchButton ButtonPolygonSelect { get; set; }

		[Outlet]
		PERSwitchButton ButtonCurveSelect { get; set; }

		[Outlet]
		NSTextField tfBrushSize { get; set; }

		[Outlet]
		PERSlider SliderBrushSize { get; set; }

		[Outlet]
		PERStepper StepperBrushSize { get; set; }

		/// <summary>
		/// Used only as the reference frame that RelativeBrushSliderMidPoint converts.
		/// </summary>
		[Outlet]
		NSView SliderMidPointView { get; set; }

		[Outlet]
		NSButton ButtonErase { get; set; }
	}
}
