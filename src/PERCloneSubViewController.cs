/*
 * Builds and runs the clone-tool settings panel: a source-point reset button, brush size and
 * feather rows (slider, text field and stepper each), an Aligned checkbox and a Done button. One
 * shared instance exists; creating it copies the persisted brush size, feather and aligned values
 * into the drawing view's clone tool. The shared clone tool holds the live values. Every control
 * change goes through a property that writes the clone tool, saves the value to settings and then
 * updates the row's other controls. The source button's color follows the clone tool's
 * SourceOrigin through key-value observing, and Done asks the window's right panel to collapse the
 * cloning tool.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using System.Text.RegularExpressions;

namespace PhotoEraser.Mac
{
	public class PERCloneSubViewController : NSViewController
	{
		NSTextField _cloneHelpLabel;
		NSButton _cloneAreaButton;
		NSTextField _brushSizeLabel;
		NSSlider _brushSizeSlider;
		NSTextField _brushSizeStepperTextField;
		NSStepper _brushSizeStepper;
		NSTextField _featherLabel;
		NSSlider _featherSlider;
		NSTextField _featherStepperTextField;
		NSStepper _featherStepper;
		NSButton _checkBoxAlignedButton;
		NSButton _doneButton;
		NSImageView _lineImageAboveDoneButton;
		/// <summary>
		/// Size of the root view that LoadView creates; the separator line's width is also taken
		/// from it, so it has to be set before View is first accessed.
		/// </summary>
		CGRect _frame;

		private static PERCloneSubViewController singleInstance;

		/// <summary>
		/// Creates the controller on the first call and returns the same instance after that. That
		/// first call is when the saved clone settings are loaded into the clone tool.
		/// </summary>
		public static PERCloneSubViewController sharedObject() {
			if (singleInstance == null) {
				singleInstance = new PERCloneSubViewController ();
			}
			return singleInstance;
		}

		private PERCloneSubViewController ()
		{
			initialize ();
		}
		/// <summary>
		/// Loads the saved values through the property setters, so the clone tool receives them and
		/// each value is written back to settings and synchronized once.
		/// </summary>
		void initialize()
		{
			BrushSize = (int) PERSettings.SharedInstance.IntForKey(PERSettings.SharedInstance.CloneBrushSliderValueKey);
			Feather = (int) PERSettings.SharedInstance.IntForKey(PERSettings.SharedInstance.CloneFeatherSliderValueKey);
			IsAligned = PERSettings.SharedInstance.BoolForKey (PERSettings.SharedInstance.CloneIsAlignedValueKey);
		}
		private PERCloneSubViewController (CGRect frame)
		{
			_frame = frame;
		}
		public void SetFrame (CGRect frame)
		{
			_frame = frame;
		}

		/// <summary>
		/// The clone tool, not this controller, holds the value; the getter reads it back from
		/// there. The setter updates the tool and saves the value to settings right away. Because
		/// it synchronizes on every set, each slider or stepper event writes to settings.
		/// </summary>
		int BrushSize {
			get {
				return PERImageDrawingView.sharedObject ().CloneTool.BrushSize;
			}
			set {
				PERImageDrawingView.sharedObject ().CloneTool.BrushSize = value;
				PERSettings.SharedInstance.SetInt (value, PERSettings.SharedInstance.CloneBrushSliderValueKey);
				PERSettings.SharedInstance.Synchronize ();
			}
		}
		/// <summary>
		/// Same pattern as BrushSize: the clone tool holds the value and each set is saved and
		/// synchronized at once.
		/// </summary>
		int Feather {
			get {
				return PERImageDrawingView.sharedObject ().CloneTool.Feather;
			}
			set {
				PERImageDrawingView.sharedObject ().CloneTool.Feather = value;
				PERSettings.SharedInstance.SetInt (value, PERSettings.SharedInstance.CloneFeatherSliderValueKey);
				PERSettings.SharedInstance.Synchronize ();
			}
		}
		/// <summary>
		/// Same pattern for the aligned flag, saved as a bool rather than an int.
		/// </summary>
		bool IsAligned {
			get {
				return PERImageDrawingView.sharedObject ().CloneTool.IsAligned;
			}
			set {
				PERImageDrawingView.sharedObject ().CloneTool.IsAligned = value;
				PERSettings.SharedInstance.SetBool (value, PERSettings.SharedInstance.CloneIsAlignedValueKey);
				PERSettings.SharedInstance.Synchronize ();
			}
		}

		/// <summary>
		/// The configure calls must run in this order. Each row's constraints point at controls
		/// made by an earlier call: the brush row uses the help label, the feather row the brush
		/// label, the checkbox the feather label, and the Done area the checkbox.
		/// </summary>
		public override void LoadView () 
		{
			View = new NSView (_frame);
			configureCloneHelpLabel ();
			configureCloneAreaButton ();
			configureBrushSizeView ();
			configureFeatherView ();
			configureAlignedView ();
			configureDoneButton ();

			// The layer exists only after WantsLayer is true, so this line has to come before the
			// background color is set on Layer.
			View.WantsLayer = true;
			View.Layer.BackgroundColor = PERConstants.sharedObject ().BACKGROUND_COLOR;
		}

		void configureCloneHelpLabel()
		{
			// The frame given here is only a starting size. With autoresizing translation turned
			// off, the constraints below decide the final position and width.
			_cloneHelpLabel = new NSTextField (new CGRect (5, 180, 240, 25));
			_cloneHelpLabel.AttributedStringValue = PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Source Point".ForKey(),
                PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Right);
			_cloneHelpLabel.Bezeled = false;
			_cloneHelpLabel.Editable = false;
			_cloneHelpLabel.DrawsBackground = false;
			_cloneHelpLabel.Alignment = NSTextAlignment.Right;
			View.AddSubview (_cloneHelpLabel);
			_cloneHelpLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_cloneHelpLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 21.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_cloneHelpLabel, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1.0f, 10.0f));
			_cloneHelpLabel.AddConstraint (NSLayoutConstraint.Create (_cloneHelpLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 80.0f));
		}

		/// <summary>
		/// Stays dark while the clone tool has no source point and turns blue once it has one (see
		/// ObserveValue). Clicking it clears the source.
		/// </summary>
		void configureCloneAreaButton()
		{
			_cloneAreaButton = new NSButton(new CGRect(240, 180, 50, 50));
			_cloneAreaButton.Cell.Image = ImageResource.SharedInstance().CLONE_ICON;
			_cloneAreaButton.Cell.ImageScale = NSImageScale.ProportionallyDown;
			_cloneAreaButton.Cell.BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR);
			View.AddSubview(_cloneAreaButton);
			_cloneAreaButton.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint(NSLayoutConstraint.Create(_cloneAreaButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 15.0f));
			View.AddConstraint(NSLayoutConstraint.Create(_cloneAreaButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _cloneHelpLabel, NSLayoutAttribute.Trailing, 1.0f, 10.0f));
			_cloneAreaButton.AddConstraint(NSLayoutConstraint.Create(_cloneAreaButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 40.0f));
			_cloneAreaButton.AddConstraint(NSLayoutConstraint.Create(_cloneAreaButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 40.0f));
			_cloneAreaButton.Activated += delegate 
			{
				PERImageDrawingView.sharedObject ().CloneTool.ResetSource ();
			};
			// Registers this controller to observe the clone tool's SourceOrigin, so ObserveValue
			// runs whenever the source point is set or cleared.
			PERImageDrawingView.sharedObject ().CloneTool.AddObserver(this, "SourceOrigin", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, IntPtr.Zero);
		}

		/// <summary>
		/// Reads the clone tool's current SourceOrigin and does not use the change dictionary. An
		/// empty origin restores the dark background and any other origin turns the button blue.
		/// </summary>
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
		{
			var sourceOriginIsEmpty = PERImageDrawingView.sharedObject ().CloneTool.SourceOrigin.IsEmpty;
			_cloneAreaButton.Cell.BackgroundColor = sourceOriginIsEmpty ? NSColor.FromCGColor (PERConstants.sharedObject ().DARK_BACKGROUND_COLOR) : NSColor.Blue;
		}

		void configureBrushSizeView()
		{
			// Brush row: label, slider, text field with a "px" suffix and stepper. All three
			// inputs share one range and stay in sync through BrushSize.
			_brushSizeLabel = new NSTextField (new CGRect (5, 130, 70, 25));
			_brushSizeLabel.AttributedStringValue = PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Brush Size".ForKey(),
				PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Right);
			_brushSizeLabel.Bezeled = false;
			_brushSizeLabel.Editable = false;
			_brushSizeLabel.DrawsBackground = false;
			_brushSizeLabel.Alignment = NSTextAlignment.Right;
			View.AddSubview (_brushSizeLabel);
			_brushSizeLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _cloneHelpLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeLabel, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1.0f, 10.0f));
			_brushSizeLabel.AddConstraint (NSLayoutConstraint.Create (_brushSizeLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 80.0f));

			// Allowed range is 1 to 250. The stepper copies these limits, and the text field
			// clamps to them.
			_brushSizeSlider = new PERSlider (new CGRect (65, 130, 130, 30));
			_brushSizeSlider.MinValue = 1;
			_brushSizeSlider.MaxValue = 250;
			_brushSizeSlider.IntValue = BrushSize;
			View.AddSubview (_brushSizeSlider);
			_brushSizeSlider.TranslatesAutoresizingMaskIntoConstraints = false;
			// Offset by 26 rather than the 23 used by the row's other controls, which places the
			// slider 3 points lower in the row.
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeSlider, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _cloneHelpLabel, NSLayoutAttribute.Bottom, 1.0f, 26.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeSlider, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Trailing, 1.0f, 10.0f));
			_brushSizeSlider.AddConstraint (NSLayoutConstraint.Create (_brushSizeSlider, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 200.0f));
			// The handlers below use the text field and stepper, which are created further down
			// this method. That works because the handlers run only on user input, after the
			// method has finished. BrushSize is set first, so the other controls show the clone
			// tool's stored value.
			_brushSizeSlider.Activated += delegate 
			{
				BrushSize = _brushSizeSlider.IntValue;
				_brushSizeStepperTextField.StringValue = BrushSize + "px";
				_brushSizeStepper.IntValue = BrushSize;
			};

			_brushSizeStepperTextField = new NSTextField (new CGRect (200, 130, 30, 25));
			_brushSizeStepperTextField.StringValue = BrushSize+ "px";
			View.AddSubview (_brushSizeStepperTextField);
			_brushSizeStepperTextField.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepperTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _cloneHelpLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepperTextField, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSizeSlider, NSLayoutAttribute.Trailing, 1.0f, 5.0f));
			_brushSizeStepperTextField.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepperTextField, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 45.0f));
			// Runs when editing ends. The value is stripped of a trailing "px", trimmed, checked
			// and clamped to the slider range. For example, "300px" gives 300 and is stored as
			// 250, and " 0 px" gives "0" and is stored as 1.
			_brushSizeStepperTextField.EditingEnded += delegate 
			{
				var valueString = _brushSizeStepperTextField.StringValue;
				// Empty or whitespace-only text skips the update. The lines after this block still
				// rewrite all three controls from BrushSize, so the field goes back to showing the
				// last stored value, for example "12px".
				if (! string.IsNullOrWhiteSpace (valueString)) 
				{
					if (valueString.EndsWith("px"))
					{
						valueString = valueString.Remove(valueString.Length - 2);
					}
					valueString = valueString.Trim ();
					// Only plain unsigned digits pass, so negatives, decimals and signs are
					// rejected and the old value is kept. A digit string too long for int counts
					// as the largest int, and so clamps to the maximum below.
					if (Regex.IsMatch (valueString, @"^\d+$")) 
					{
						int newValue = int.TryParse (valueString, out int parsed) ? parsed : int.MaxValue;
						if (newValue < _brushSizeSlider.MinValue)
							BrushSize = (int) _brushSizeSlider.MinValue;
						else if (newValue > _brushSizeSlider.MaxValue)
							BrushSize = (int) _brushSizeSlider.MaxValue;
						else
							BrushSize = newValue;
					}
				}
				// Runs on every exit path, accepted or not, so that the slider, stepper and text
				// all agree with the clone tool again.
				_brushSizeSlider.IntValue = BrushSize;
				_brushSizeStepper.IntValue = BrushSize;
				_brushSizeStepperTextField.StringValue = BrushSize+ "px";
			};


			// Takes its limits from the slider so that both controls share the range 1 to 250.
			// Because ValueWraps is false, stepping above 250 stays at 250 instead of wrapping to
			// 1.
			_brushSizeStepper = new NSStepper (new CGRect (230, 130, 20, 25));
			_brushSizeStepper.MinValue = _brushSizeSlider.MinValue;
			_brushSizeStepper.MaxValue = _brushSizeSlider.MaxValue;
			_brushSizeStepper.ValueWraps = false;
			_brushSizeStepper.IntValue = BrushSize;
			View.AddSubview (_brushSizeStepper);
			_brushSizeStepper.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _cloneHelpLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepper, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSizeStepperTextField, NSLayoutAttribute.Trailing, 1.0f, 0.0f));
			_brushSizeStepper.AddConstraint (NSLayoutConstraint.Create (_brushSizeStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 20.0f));
			// Mirrors the slider handler: it stores the stepper value and then copies it to the
			// text field and the slider.
			_brushSizeStepper.Activated += delegate 
			{
				BrushSize = _brushSizeStepper.IntValue;
				_brushSizeStepperTextField.StringValue = BrushSize + "px";
				_brushSizeSlider.IntValue = BrushSize;
			};
		}

		void configureFeatherView()
		{
			// Feather row: the same three-control layout as the brush row, but with a range of 0
			// to 100 and a "%" suffix in the text field.
			_featherLabel = new NSTextField (new CGRect (5, 90, 60, 25));
			_featherLabel.AttributedStringValue = PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Feather".ForKey(),
				PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Right);
			_featherLabel.Bezeled = false;
			_featherLabel.Editable = false;
			_featherLabel.DrawsBackground = false;
			_featherLabel.Alignment = NSTextAlignment.Right;
			View.AddSubview (_featherLabel);
			_featherLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_featherLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_featherLabel, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1.0f, 10.0f));
			_featherLabel.AddConstraint (NSLayoutConstraint.Create (_featherLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 80.0f));



			// The minimum is 0 here, not 1 as for the brush, so a feather of zero is allowed.
			_featherSlider = new PERSlider (new CGRect (65, 90, 130, 30));
			_featherSlider.MinValue = 0;
			_featherSlider.MaxValue = 100;
			_featherSlider.IntValue = Feather;
			View.AddSubview (_featherSlider);
			_featherSlider.TranslatesAutoresizingMaskIntoConstraints = false;
			// Anchored to the brush label's bottom, so this row moves along with the brush row.
			View.AddConstraint (NSLayoutConstraint.Create (_featherSlider, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Bottom, 1.0f, 26.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_featherSlider, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _featherLabel, NSLayoutAttribute.Trailing, 1.0f, 10.0f));
			_featherSlider.AddConstraint (NSLayoutConstraint.Create (_featherSlider, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 200.0f));
			_featherSlider.Activated += delegate 
			{
				Feather = _featherSlider.IntValue;
				_featherStepperTextField.StringValue = Feather + "%";
				_featherStepper.IntValue = Feather;
			};

			_featherStepperTextField = new NSTextField(new CGRect(200, 90, 30, 25));
			_featherStepperTextField.StringValue = Feather + "%";
			View.AddSubview (_featherStepperTextField);
			_featherStepperTextField.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_featherStepperTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_featherStepperTextField, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _featherSlider, NSLayoutAttribute.Trailing, 1.0f, 5.0f));
			_featherStepperTextField.AddConstraint (NSLayoutConstraint.Create (_featherStepperTextField, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 45.0f));
			// Removes one trailing "%" and then validates and clamps the number the same way the
			// brush field does. For example, "150%" becomes 150 and is stored as 100, and "-5%"
			// fails the digits-only check, so the old value stays.
			_featherStepperTextField.EditingEnded += delegate 
			{
				var valueString = _featherStepperTextField.StringValue;
				if (! string.IsNullOrWhiteSpace (valueString)) 
				{
					if (valueString.EndsWith("%"))
					{
						valueString = valueString.Remove(valueString.Length - 1);
					}
					valueString = valueString.Trim ();
					if (Regex.IsMatch (valueString, @"^\d+$")) 
					{
						int newValue = int.TryParse (valueString, out int parsed) ? parsed : int.MaxValue;
						if (newValue < _featherSlider.MinValue)
							Feather = (int) _featherSlider.MinValue;
						else if (newValue > _featherSlider.MaxValue)
							Feather = (int) _featherSlider.MaxValue;
						else
							Feather = newValue;
					}
				}
				// As with the brush row, the three controls are reset from the stored Feather
				// whether or not the input was accepted.
				_featherSlider.IntValue = Feather;
				_featherStepper.IntValue = Feather;
				_featherStepperTextField.StringValue = Feather + "%";
			};

			// The range is copied from the feather slider, so the stepper stops at 0 and 100
			// without wrapping.
			_featherStepper = new NSStepper(new CGRect(230, 90, 20, 25));
			_featherStepper.MinValue = _featherSlider.MinValue;
			_featherStepper.MaxValue = _featherSlider.MaxValue;
			_featherStepper.ValueWraps = false;
			_featherStepper.IntValue = Feather;
			View.AddSubview (_featherStepper);
			_featherStepper.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_featherStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Bottom, 1.0f, 23.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_featherStepper, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _featherStepperTextField, NSLayoutAttribute.Trailing, 1.0f, 0.0f));
			_featherStepper.AddConstraint (NSLayoutConstraint.Create (_featherStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 20.0f));
			_featherStepper.Activated += delegate 
			{
				Feather = _featherStepper.IntValue;
				_featherStepperTextField.StringValue = Feather + "%";
				_featherSlider.IntValue = Feather;
			};
		}

		void configureAlignedView()
		{
			// The Switch button type makes this a checkbox. Its IntValue is 1 when checked and 0
			// when unchecked.
			_checkBoxAlignedButton = new NSButton (new CGRect (75, 55, 25, 25));
			_checkBoxAlignedButton.AttributedTitle = PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Aligned".ForKey(),
				PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE + 1, NSColor.White, NSTextAlignment.Left);
			_checkBoxAlignedButton.SetButtonType (NSButtonType.Switch);
			View.AddSubview (_checkBoxAlignedButton);
			_checkBoxAlignedButton.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_checkBoxAlignedButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _featherLabel, NSLayoutAttribute.Bottom, 1.0f, 21.0f));
			// Placed at a fixed 103 points from the left edge rather than next to a label, because
			// the checkbox has its own title.
			View.AddConstraint (NSLayoutConstraint.Create (_checkBoxAlignedButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1.0f, 103.0f));
			_checkBoxAlignedButton.AddConstraint (NSLayoutConstraint.Create (_checkBoxAlignedButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 120.0f));
			// Set from the clone tool's current flag so the checkbox matches the saved setting
			// when the panel opens.
			_checkBoxAlignedButton.IntValue = IsAligned ? 1 : 0;
			_checkBoxAlignedButton.Activated += delegate 
			{
				IsAligned = _checkBoxAlignedButton.IntValue == 1;
			};
		}

		void configureDoneButton()
		{
			// A separator whose width is the panel width minus 20 (the 10-point left inset plus
			// matching room on the right). A panel 270 wide gives a 250-point line.
			_lineImageAboveDoneButton = new NSImageView (new CGRect(0,0,_frame.Width - 20,20));
			_lineImageAboveDoneButton.Image = ImageResource.SharedInstance ().STRAIGHT_LINE_IMAGE;
			// Scaling each axis separately stretches the line image to fill the 20-point-high box
			// at any width.
			_lineImageAboveDoneButton.ImageScaling = NSImageScale.AxesIndependently;
			View.AddSubview (_lineImageAboveDoneButton);
			_lineImageAboveDoneButton.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_lineImageAboveDoneButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _checkBoxAlignedButton, NSLayoutAttribute.Bottom, 1.0f, 15.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_lineImageAboveDoneButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1.0f, 10.0f));
			_lineImageAboveDoneButton.AddConstraint (NSLayoutConstraint.Create (_lineImageAboveDoneButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _frame.Width - 20));
			_lineImageAboveDoneButton.AddConstraint (NSLayoutConstraint.Create (_lineImageAboveDoneButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 20));


			// Centered horizontally at a fixed 85 by 35 size, 10 points below the separator.
			_doneButton = new NSButton (new CGRect (75, 10, 25, 35));
			_doneButton.AttributedTitle = PERConstants.sharedObject ().getAttrStringButtonTitleWhite ("Done".ForKey(),
				PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Center,
				PERConstants.sharedObject().FONT_FOR_BUTTONS);
			_doneButton.Cell.BackgroundColor = NSColor.FromCGColor( PERConstants.sharedObject().SELECTION_BLUE_COLOR);
			_doneButton.Cell.ShowsBorderOnlyWhileMouseInside = true;
			View.AddSubview (_doneButton);
			_doneButton.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint (NSLayoutConstraint.Create (_doneButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _lineImageAboveDoneButton, NSLayoutAttribute.Bottom, 1.0f, 10.0f));
			View.AddConstraint (NSLayoutConstraint.Create (_doneButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, View, NSLayoutAttribute.CenterX, 1.0f, 0.0f));
			_doneButton.AddConstraint (NSLayoutConstraint.Create (_doneButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 85.0f));
			_doneButton.AddConstraint (NSLayoutConstraint.Create (_doneButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 35));
			// The view's window has to be a MainWindow for this cast to succeed. The window's
			// right panel controller then collapses the cloning tool panel.
			_doneButton.Activated += delegate 
			{
				((MainWindow)View.Window).RightPanelViewController.CollapseCloningTool();
			};
		}
	}



}
