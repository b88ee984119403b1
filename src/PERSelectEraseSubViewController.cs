/*
 * Builds the side panel for choosing how an image selection is made and erased. The panel has
 * three mode buttons with an indicator strip under them, a brush-size row, and an Erase button.
 * The chosen mode and brush size are not held here: they are read and written through the
 * select-and-erase tool of PERImageDrawingView's shared object, and every brush-size change is
 * also saved to PERSettings. sharedObject builds the one controller, which registers for the
 * tool's selection-modified notification and restores brush mode and the saved size. The frame
 * given to SetFrame before the view first loads sets every width in LoadView. Mode buttons update
 * the indicator, the brush row height and the view height, then post the update notification;
 * Erase only posts the erase notification.
 */
using System;

using Foundation;
using AppKit;
using ObjCRuntime;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    public class PERSelectEraseSubViewController: NSViewController
    {
        /// <summary>
        /// Both names are mutable statics, so a poster and an observer only match while they read
        /// the same string value.
        /// </summary>
        public static string kEraseNowNotification = "EraseNowNotification";
        public static string kUpdateSelectEraseSubviewNotification = "UpdateSelectEraseSubviewNotification";

        private NSButton _lassoRectangleSelectionButton;
        private NSButton _lassoFreeSelectionButton;
        private NSButton _lassoPolygonSelectionButton;
        private NSButton _brushSelectionButton;
        private NSButton _fixSelectionButton;
        private NSTextField _brushSizeLabel;
        private PERSlider _brushSizeSlider;
        private NSStepper _brushSizeStepper;
        private NSTextField _brushSizeStepperTextField;
        private NSButton _eraseNowButton;
        private NSButton _deselectButton;

        private CGRect _frame;
        /// <summary>
        /// Set in LoadView to a third of the view width less a third of 20 points, so the three
        /// buttons span the width minus 20.
        /// </summary>
        private float _selectionButtonWidth;
        private NSView _brushSubView;
        private NSImage _lineImage;
        private NSImage _selectionImage;
        private NSView _lineImageSubView;
        /// <summary>
        /// One image view per selection button, in the same left-to-right order: 0 is free lasso, 1
        /// is brush, 2 is fix.
        /// </summary>
        private NSImageView[] _imagesBellowSelectionButtons;
        /// <summary>
        /// Its Constant is switched between 0 and brushSubViewHeightConstant by
        /// setUIForButtonSelection to show or collapse the brush row.
        /// </summary>
        private NSLayoutConstraint _brushSubViewHeightConstraint;

        /// <summary>
        /// Drives both the button width and the length of the indicator array;
        /// setUIForButtonSelection indexes 0 to 2 directly, so the array needs at least three
        /// entries.
        /// </summary>
        private int _numberOfSelectionBtns = 3;
        const float brushSubViewHeightConstant = 55;

        public int HeightWithBrushSubview = 250;
        public int HeightWithoutBrushSubView = 150;
        /// <summary>
        /// Static so it can be read without the instance; it holds 180 until
        /// setUIForButtonSelection first runs at the end of LoadView, then one of the two heights
        /// above.
        /// </summary>
        public static int CurrentViewHeight=180;

        /// <summary>
        /// Has no backing field: reads and writes go straight to the shared tool, so a change made
        /// there is what this getter returns.
        /// </summary>
        public SELECTION_TYPE SelectedType
        {
            get
            {
                return PERImageDrawingView.sharedObject().SelectAndEraseTool.SelectionStyle;
            }
            set
            {
                PERImageDrawingView.sharedObject().SelectAndEraseTool.SelectionStyle = value;
            }
        }

        /// <summary>
        /// Also stored only on the shared tool; callers here keep the slider, stepper, text field
        /// and saved setting in step with it by hand.
        /// </summary>
        public int BrushSliderValue{
            get{
                return PERImageDrawingView.sharedObject().SelectAndEraseTool.BrushSize;
            }
            set{
                PERImageDrawingView.sharedObject().SelectAndEraseTool.BrushSize = value;
            }
        }

        //Sigleton Pattern
        private static PERSelectEraseSubViewController singleInstance = null;
		/// <summary>
		/// Creates the controller on the first call through the parameterless constructor and
		/// returns that same instance afterwards.
		/// </summary>
		public static PERSelectEraseSubViewController sharedObject()
		{
			if (singleInstance == null)
			{
                singleInstance = new PERSelectEraseSubViewController();
			}

			return singleInstance;
		}

		/// <summary>
		/// Only this constructor runs initialize, so only an instance made through sharedObject
		/// observes selection changes and starts from the saved brush state.
		/// </summary>
		private PERSelectEraseSubViewController()
		{
            initialize();
		}

		/// <summary>
		/// Observers are registered before any view exists; the view itself is built later, when
		/// LoadView runs.
		/// </summary>
		private void initialize()
		{
            registerObservers();
            SelectedType = SELECTION_TYPE.BRUSH;
            // The saved size is read before LoadView, so the controls created there can start from
            // BrushSliderValue.
            BrushSliderValue = (int)PERSettings.SharedInstance.IntForKey(PERSettings.SharedInstance.BrushSliderValueKey);
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one stores the frame but does not register
		/// observers or set the mode and brush size.
		/// </summary>
		private PERSelectEraseSubViewController(CGRect frame) : base(null, null)
		{
			//private init (not accessible to other classes)
            _frame = frame;
		}

        /// <summary>
        /// Only stores the rectangle; it is read by LoadView, and again for X, Y and width by
        /// setUIForButtonSelection, which replaces only the height.
        /// </summary>
        public void SetFrame(CGRect frame){
            _frame = frame;
        }

		/// <summary>
		/// The configure steps run in this order because each later section is constrained to the
		/// bottom of the one before: line strip to the free-lasso button, brush row to the line
		/// strip, erase box to the brush row.
		/// </summary>
		public override void LoadView()
		{
            View = new NSView(_frame);

            // For a 300-point-wide frame: 300 / 3 - 20 / 3 = 100 - 6.67 = 93.33 points per button,
            // and three buttons take 280 points.
            _selectionButtonWidth = (float)(View.Frame.Width / _numberOfSelectionBtns - 20f/_numberOfSelectionBtns);

            _imagesBellowSelectionButtons = new NSImageView[_numberOfSelectionBtns];

            // Both indicator images depend on _selectionButtonWidth, so they are drawn after it is
            // computed and before the image views that show them.
            createRequiredImages();

            configureSelectionButtons();

            configureSelectionLineImageView();

            configureBrushSelectionView();

            configureEraseButton();

            // Runs last because it needs the indicator views and the brush-row height constraint
            // created above; it also sets View.Frame height for the current mode.
            setUIForButtonSelection();

            // Layer backing is turned on before View.Layer is read, so a layer exists to take the
            // background colour.
            View.WantsLayer = true;
            View.Layer.BackgroundColor = PERConstants.sharedObject().BACKGROUND_COLOR;
		}

        /// <summary>
        /// Draws two strip images of button width and 20 points height: a half-transparent plain
        /// line, and a full-colour line with a notch that marks the active button.
        /// </summary>
        private void createRequiredImages(){

            var height = 20f;

            _lineImage = new NSImage(new CGSize(_selectionButtonWidth, height));
            _lineImage.LockFocus();
            var linePath = new NSBezierPath();
            PERConstants.sharedObject().CONTROL_TINT_COLOR.ColorWithAlphaComponent(0.5f).SetStroke();
            PERConstants.sharedObject().CONTROL_TINT_COLOR.ColorWithAlphaComponent(0.5f).SetFill();
            linePath.LineWidth = 1;
            // The plain line runs across the whole image at half height, y = 10.
            linePath.MoveTo(new CGPoint(0, height / 2));
            linePath.LineTo(new CGPoint(_selectionButtonWidth, height / 2));
            linePath.Stroke();
            _lineImage.UnlockFocus();

            _selectionImage = new NSImage(new CGSize(_selectionButtonWidth, height));
            _selectionImage.LockFocus();
            var selectionPath = new NSBezierPath();
            PERConstants.sharedObject().CONTROL_TINT_COLOR.SetStroke();
            PERConstants.sharedObject().CONTROL_TINT_COLOR.SetFill();
            selectionPath.LineWidth = 1;
            selectionPath.MoveTo(new CGPoint(0, height / 2));
            // The notch spans 16 points centred on the image; at a width of 93.33 it runs from x =
            // 38.67 through the tip at (46.67, 2) to x = 54.67.
            selectionPath.LineTo(new CGPoint(_selectionButtonWidth / 2 - 8, height / 2));
            selectionPath.LineTo(new CGPoint(_selectionButtonWidth / 2, height / 2 - 8));
            selectionPath.LineTo(new CGPoint(_selectionButtonWidth / 2 + 8, height / 2));
            selectionPath.LineTo(new CGPoint(_selectionButtonWidth, height / 2));
            selectionPath.Stroke();
            _selectionImage.UnlockFocus();
        }

        /// <summary>
        /// Creates the free-lasso, brush and fix buttons in that order, each 24 points below the
        /// view top, chained leading to trailing from a 10-point left margin.
        /// </summary>
        private void configureSelectionButtons(){
            // The starting rectangle is superseded once the button opts out of autoresizing
            // constraints below; position and size then come only from the constraints.
            _lassoFreeSelectionButton = new NSButton(new CGRect(80, 140, _selectionButtonWidth, 36));
            _lassoFreeSelectionButton.Cell = new NSButtonCell()
            {
                Image = ImageResource.SharedInstance().CUTTER_ICON,
                BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().BACKGROUND_COLOR),
                ImageScale = NSImageScale.ProportionallyUpOrDown,
                Bordered = false,
            };
            _lassoFreeSelectionButton.ToolTip = "Lasso selection".ForKey();

            // Fixes the icon image at 32 by 32 points inside the 36-point-high button.
            _lassoFreeSelectionButton.Cell.Image.Size = new CGSize(32, 32);

            _lassoFreeSelectionButton.Activated += lassoFreeSelectionButtonClicked;
			View.AddSubview(_lassoFreeSelectionButton);
            _lassoFreeSelectionButton.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(_lassoFreeSelectionButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 24));
            View.AddConstraint(NSLayoutConstraint.Create(_lassoFreeSelectionButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 10));
			_lassoFreeSelectionButton.AddConstraint(NSLayoutConstraint.Create(_lassoFreeSelectionButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _selectionButtonWidth));
			_lassoFreeSelectionButton.AddConstraint(NSLayoutConstraint.Create(_lassoFreeSelectionButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 36));

            _brushSelectionButton = new NSButton(new CGRect(80, 140, 80, 36));
            _brushSelectionButton.Cell = new NSButtonCell()
                {
                    Image = ImageResource.SharedInstance().PAINT_PLUS_ICON,
                    ImageScale = NSImageScale.ProportionallyUpOrDown,
                    BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().BACKGROUND_COLOR),
                    Bordered = false,
                };
            _brushSelectionButton.ToolTip = "Selection brush".ForKey();

            _brushSelectionButton.Cell.Image.Size = new CGSize(32, 32);

            _brushSelectionButton.Activated += brushSelectionButtonClicked;
			View.AddSubview(_brushSelectionButton);
            _brushSelectionButton.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint(NSLayoutConstraint.Create(_brushSelectionButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 24));
			// Chaining each button's leading edge to the previous trailing edge keeps them flush;
			// together with equal widths this lines them up with the indicator views.
			View.AddConstraint(NSLayoutConstraint.Create(_brushSelectionButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _lassoFreeSelectionButton, NSLayoutAttribute.Trailing, 1, 0));
            _brushSelectionButton.AddConstraint(NSLayoutConstraint.Create(_brushSelectionButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _selectionButtonWidth));
			_brushSelectionButton.AddConstraint(NSLayoutConstraint.Create(_brushSelectionButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 36));

            _fixSelectionButton = new NSButton(new CGRect(160, 140, 80, 36));
            _fixSelectionButton.Cell = new NSButtonCell()
            {
                Image = ImageResource.SharedInstance().PAINT_MINUS_ICON,
                ImageScale = NSImageScale.ProportionallyUpOrDown,
                BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().BACKGROUND_COLOR),
                Bordered = false,

            };

            _fixSelectionButton.ToolTip = "Fix the selection".ForKey();

            _fixSelectionButton.Cell.Image.Size = new CGSize(32, 32);

            _fixSelectionButton.Activated += FixSelectionButtonClicked;

            View.AddSubview(_fixSelectionButton);
            _fixSelectionButton.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(_fixSelectionButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 24));
            View.AddConstraint(NSLayoutConstraint.Create(_fixSelectionButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSelectionButton, NSLayoutAttribute.Trailing, 1, 0));
            _fixSelectionButton.AddConstraint(NSLayoutConstraint.Create(_fixSelectionButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _selectionButtonWidth));
            _fixSelectionButton.AddConstraint(NSLayoutConstraint.Create(_fixSelectionButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 36));

        }

        private void configureSelectionLineImageView(){
            // The container uses the same left margin and total width as the buttons, so indicator
            // i sits under button i; its height constraint is 25 while each indicator is 20.
            _lineImageSubView = new NSView(new CGRect(5, 135, _numberOfSelectionBtns*_selectionButtonWidth, 20));
            
            View.AddSubview(_lineImageSubView);
            _lineImageSubView.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(_lineImageSubView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _lassoFreeSelectionButton, NSLayoutAttribute.Bottom, 1, 5));
            View.AddConstraint(NSLayoutConstraint.Create(_lineImageSubView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 10));
            _lineImageSubView.AddConstraint(NSLayoutConstraint.Create(_lineImageSubView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _numberOfSelectionBtns * _selectionButtonWidth));
            _lineImageSubView.AddConstraint(NSLayoutConstraint.Create(_lineImageSubView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 25));

            // Each indicator starts with the plain line image; setUIForButtonSelection later swaps
            // in the notch image for the active mode.
            for(int i=0;i<_numberOfSelectionBtns;i++){
                _imagesBellowSelectionButtons[i] = new NSImageView(new CGRect(0, 0, _selectionButtonWidth, 20));
                _imagesBellowSelectionButtons[i].Image = _lineImage;
                _lineImageSubView.AddSubview(_imagesBellowSelectionButtons[i]);
                _imagesBellowSelectionButtons[i].TranslatesAutoresizingMaskIntoConstraints = false;
                _lineImageSubView.AddConstraint(NSLayoutConstraint.Create(_imagesBellowSelectionButtons[i], NSLayoutAttribute.Top, NSLayoutRelation.Equal, _lineImageSubView, NSLayoutAttribute.Top, 1, 0));
                // The first view pins to the container's leading edge and each later one to its
                // left neighbour's trailing edge, forming the same chain as the buttons.
                if(i==0)
                    _lineImageSubView.AddConstraint(NSLayoutConstraint.Create(_imagesBellowSelectionButtons[i], NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _lineImageSubView, NSLayoutAttribute.Leading, 1.0f, 0));
                else
                    _lineImageSubView.AddConstraint(NSLayoutConstraint.Create(_imagesBellowSelectionButtons[i], NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _imagesBellowSelectionButtons[i-1], NSLayoutAttribute.Trailing, 1, 0));
				_imagesBellowSelectionButtons[i].AddConstraint(NSLayoutConstraint.Create(_imagesBellowSelectionButtons[i], NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, _selectionButtonWidth));
				_imagesBellowSelectionButtons[i].AddConstraint(NSLayoutConstraint.Create(_imagesBellowSelectionButtons[i], NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 20));
            }
            
        }

        private void configureBrushSelectionView(){

            // The row is inset 16 points on both sides of the view and 16 below the indicator
            // strip.
            _brushSubView = new NSView(new CGRect(5, 90, _frame.Width-20, 30));
            _brushSubView.WantsLayer = true;
            View.AddSubview(_brushSubView);
            _brushSubView.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(_brushSubView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _lineImageSubView, NSLayoutAttribute.Bottom, 1, 16));
            View.AddConstraint(NSLayoutConstraint.Create(_brushSubView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 16));
			View.AddConstraint(NSLayoutConstraint.Create(_brushSubView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, View, NSLayoutAttribute.Trailing, 1, -16));
			// Caps the row at 55 points; the equality constraint created next decides the actual
			// height.
			View.AddConstraint(NSLayoutConstraint.Create(_brushSubView, NSLayoutAttribute.Height, NSLayoutRelation.LessThanOrEqual, null, NSLayoutAttribute.NoAttribute, 0, brushSubViewHeightConstant));

            // This is the height that setUIForButtonSelection switches: 0 for free lasso, 55 for
            // brush and fix. The height above is a separate constraint on the same view that only
            // caps it.
            _brushSubViewHeightConstraint = NSLayoutConstraint.Create(_brushSubView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, brushSubViewHeightConstant);
            _brushSubView.AddConstraint(_brushSubViewHeightConstraint);
            
            // The label, slider and stepper background are each centred vertically in the row and
            // chained left to right with 16-point gaps.
            _brushSizeLabel = new NSTextField(new CGRect(0, 0, 60, 25));
            var attrString = PERConstants.sharedObject().getAttrStringButtonTitleWhite("Brush Size".ForKey(), PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Right, "Helvetica Neue Light");
            _brushSizeLabel.AttributedStringValue = attrString;
            _brushSizeLabel.Bezeled = false;
            _brushSizeLabel.Editable = false;
            _brushSizeLabel.DrawsBackground = false;
            _brushSizeLabel.Alignment = NSTextAlignment.Left;
            _brushSubView.AddSubview(_brushSizeLabel);
            _brushSizeLabel.TranslatesAutoresizingMaskIntoConstraints = false;
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(_brushSizeLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _brushSubView, NSLayoutAttribute.CenterY, 1, 0));
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(_brushSizeLabel, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSubView, NSLayoutAttribute.Leading, 1, 0));
            

            // Range 1 to 250; Continuous makes sliderValueChanged fire while dragging, not only on
            // release.
            _brushSizeSlider = new PERSlider(new CGRect(65, 0, 130, 30));
            _brushSizeSlider.MinValue = 1;
            _brushSizeSlider.MaxValue = 250;
            // BrushSliderValue was loaded from settings in initialize, so the slider, stepper and
            // field start at the saved size.
            _brushSizeSlider.IntValue = BrushSliderValue;
            _brushSizeSlider.Continuous = true;

            _brushSizeSlider.Target = this;
            _brushSizeSlider.Activated += sliderValueChanged;
            _brushSubView.AddSubview(_brushSizeSlider);
            _brushSizeSlider.TranslatesAutoresizingMaskIntoConstraints = false;
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(_brushSizeSlider, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _brushSubView, NSLayoutAttribute.CenterY, 1, 0));
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(_brushSizeSlider, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSizeLabel, NSLayoutAttribute.Trailing, 1, 16));
            // The slider is allowed to grow but never drawn narrower than 200 points.
            _brushSizeSlider.AddConstraint(NSLayoutConstraint.Create(_brushSizeSlider, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, null, NSLayoutAttribute.NoAttribute, 0, 200));

            // Shows the size as "+Npx"; brushSizeStepperTextChanged strips that suffix and sign
            // again when parsing edits.
            _brushSizeStepperTextField = new NSTextField(new CGRect(200, 0, 30, 25));
            _brushSizeStepperTextField.StringValue = "+"+BrushSliderValue.ToString()+"px";
            _brushSizeStepperTextField.FocusRingType = NSFocusRingType.None;
            // Edits are handled only when editing ends, not on each keystroke.
            _brushSizeStepperTextField.EditingEnded += brushSizeStepperTextChanged;
            var stepperSubview = new PERStepper(new CGRect(230, 0, 50, 25));
            // Same 1 to 250 range as the slider, so a value copied between them stays in range for
            // both.
            _brushSizeStepper = new NSStepper(new CGRect(230, 0, 20, 25));
            _brushSizeStepper.MinValue = 1;
            _brushSizeStepper.MaxValue = 250;
            _brushSizeStepper.IntValue = BrushSliderValue;
            // With wrapping off, stepping past 250 or below 1 stays at the limit instead of
            // jumping to the other end.
            _brushSizeStepper.ValueWraps = false;
            _brushSizeStepper.Activated += brushStepperValueChanged;
            _brushSubView.AddSubview(stepperSubview);
            _brushSubView.AddSubview(_brushSizeStepperTextField);
            _brushSubView.AddSubview(_brushSizeStepper);
            // Only the stepper background opts into constraints; the text field and NSStepper keep
            // their fixed frames inside the row.
            stepperSubview.TranslatesAutoresizingMaskIntoConstraints = false;
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(stepperSubview, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, _brushSubView, NSLayoutAttribute.CenterY, 1, 0));
            _brushSubView.AddConstraint(NSLayoutConstraint.Create(stepperSubview, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _brushSizeSlider, NSLayoutAttribute.Trailing, 1, 16));
        }

        /// <summary>
        /// The box is pinned 16 points under the brush row and centred horizontally, and holds
        /// the erase button as its content. Its size constraints are added to the box itself.
        /// </summary>
        private void configureEraseButton(){
            _eraseNowButton = new NSButton(new CGRect(5, 50, 250, 64));
            // MomentaryPushIn makes the button highlight only while pressed rather than stay
            // toggled.
            _eraseNowButton.Cell.SetButtonType(NSButtonType.MomentaryPushIn);
            _eraseNowButton.Bordered = false;
            _eraseNowButton.Transparent = true;
            _eraseNowButton.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite("Erase".ForKey(), PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Center, PERConstants.sharedObject().FONT_FOR_BUTTONS);
            _eraseNowButton.Activated += Erase;
            var box = new NSBox(){
                BoxType=NSBoxType.Custom,
                TitlePosition=NSTitlePosition.NoTitle,
                BorderColor = NSColor.Red,
                FillColor = NSColor.Green,
            };
            box.ContentView = _eraseNowButton;
            View.AddSubview(box);
            box.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(box, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _brushSubView, NSLayoutAttribute.Bottom, 1, 16));
            View.AddConstraint(NSLayoutConstraint.Create(box, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, -16));
            View.AddConstraint(NSLayoutConstraint.Create(box, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, View, NSLayoutAttribute.CenterX, 1, 0));
            box.AddConstraint(NSLayoutConstraint.Create(box, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 95));
            box.AddConstraint(NSLayoutConstraint.Create(box, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 64));
        }

		/// <summary>
		/// Listens for the tool's selection-modified notification with no sender filter, so any
		/// poster of that name reaches selectionIsModified.
		/// </summary>
		private void registerObservers(){
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERSelectAndEraseTool.kSelectionModifiedNotification), selectionIsModified);
		}

		/// <summary>
		/// Turns the Erase button on while the tool reports a non-empty selection and off while it
		/// is empty.
		/// </summary>
		private void selectionIsModified(NSNotification notification){
			Console.WriteLine("selectionIsModified");
			// The notification object is cast directly, so an object of another type throws here;
			// a null object passes and skips the update.
			var tool = (PERSelectAndEraseTool)notification.Object;
			if (tool != null){
				_eraseNowButton.Enabled = !tool.IsSelectionEmpty;
				Console.WriteLine("Value = {0}", tool.IsSelectionEmpty);
			}
		}

        private void _deselectButton_Activated(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Posts with no object; the erase itself is left to whatever observes
        /// kEraseNowNotification.
        /// </summary>
        private void Erase(object sender, EventArgs e){
            NSNotificationCenter.DefaultCenter.PostNotificationName(kEraseNowNotification, null);                
        }

		/// <summary>
		/// Moves the notch image under the active button and sets the brush row height, the frame
		/// height and CurrentViewHeight to match the mode in SelectedType.
		/// </summary>
		private void setUIForButtonSelection()
		{
            switch (SelectedType)
            {
                case SELECTION_TYPE.LASSO_FREE:
                    _imagesBellowSelectionButtons[0].Image = _selectionImage;
                    _imagesBellowSelectionButtons[1].Image = _lineImage;
                    _imagesBellowSelectionButtons[2].Image = _lineImage;

                    // Collapsing the row to 0 hides the brush controls, since free-lasso selection
                    // has no brush size.
                    _brushSubViewHeightConstraint.Constant = 0;
                    // Only the height changes: X, Y and width are kept from the stored frame, and
                    // the view is resized with it.
                    _frame = new CGRect(_frame.X, _frame.Y, _frame.Width, HeightWithoutBrushSubView);
                    View.Frame = _frame;
                    CurrentViewHeight = HeightWithoutBrushSubView; 

                    break;
                case SELECTION_TYPE.BRUSH:
                    _imagesBellowSelectionButtons[0].Image = _lineImage;
                    _imagesBellowSelectionButtons[1].Image = _selectionImage;
                    _imagesBellowSelectionButtons[2].Image = _lineImage;

                    _brushSubViewHeightConstraint.Constant = brushSubViewHeightConstant;
                    _frame = new CGRect(_frame.X, _frame.Y, _frame.Width, HeightWithBrushSubview);
                    View.Frame = _frame;
                    CurrentViewHeight = HeightWithBrushSubview;

                    break;  
                case SELECTION_TYPE.FIX:
                    _imagesBellowSelectionButtons[0].Image = _lineImage;
                    _imagesBellowSelectionButtons[1].Image = _lineImage;
                    _imagesBellowSelectionButtons[2].Image = _selectionImage;

                    _brushSubViewHeightConstraint.Constant = brushSubViewHeightConstant;
                    _frame = new CGRect(_frame.X, _frame.Y, _frame.Width, HeightWithBrushSubview);
                    View.Frame = _frame;
                    CurrentViewHeight = HeightWithBrushSubview;

                    break;
                // For LASSO_POLYGON, and for LASSO_RECTANGLE which has no case, the indicators,
                // row height and view height are left as they were.
                case SELECTION_TYPE.LASSO_POLYGON:
                    break;
            }

		}

        private void _lassoRectangleSelectionButton_Activated(object sender, EventArgs e)
        {
            SelectedType = SELECTION_TYPE.LASSO_RECTANGLE;
            setUIForButtonSelection();

            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateSelectEraseSubviewNotification, null);
        }

        /// <summary>
        /// The tool's style is set first because setUIForButtonSelection reads it back through
        /// SelectedType; the update notification is posted last, after CurrentViewHeight holds the
        /// new height.
        /// </summary>
        private void lassoFreeSelectionButtonClicked(object sender, EventArgs e)
        {
            SelectedType = SELECTION_TYPE.LASSO_FREE;
            setUIForButtonSelection();

            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateSelectEraseSubviewNotification, null);
        }

        private void _lassoPolygonSelectionButton_Activated(object sender, EventArgs e)
        {
            SelectedType = SELECTION_TYPE.LASSO_POLYGON;
            setUIForButtonSelection();

            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateSelectEraseSubviewNotification, null);
        }

        private void brushSelectionButtonClicked(object sender, EventArgs e)
        {
            SelectedType = SELECTION_TYPE.BRUSH;
            setUIForButtonSelection();

            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateSelectEraseSubviewNotification, null);
        }

        private void FixSelectionButtonClicked(object sender, EventArgs e)
        {
            SelectedType = SELECTION_TYPE.FIX;
            setUIForButtonSelection();

            NSNotificationCenter.DefaultCenter.PostNotificationName(kUpdateSelectEraseSubviewNotification, null);
        }

        /// <summary>
        /// The slider value goes to the text field, the tool, the saved setting and the stepper;
        /// with Continuous on, this runs and saves on every step of a drag.
        /// </summary>
        private void sliderValueChanged(object sender, EventArgs e){
            _brushSizeStepperTextField.StringValue = "+" + _brushSizeSlider.IntValue.ToString() + "px";
            BrushSliderValue = _brushSizeSlider.IntValue;
			PERSettings.SharedInstance.SetInt(BrushSliderValue, PERSettings.SharedInstance.BrushSliderValueKey);
			PERSettings.SharedInstance.Synchronize();
            // The stepper is updated last; setting IntValue in code is not a user action, so it
            // does not run brushStepperValueChanged in turn.
            _brushSizeStepper.IntValue = BrushSliderValue;

        }

        /// <summary>
        /// The stepper value is copied to the slider first and BrushSliderValue is read back from
        /// the slider, so the tool gets the slider's value.
        /// </summary>
        private void brushStepperValueChanged(object sender, EventArgs e){
            _brushSizeSlider.IntValue = _brushSizeStepper.IntValue;
            BrushSliderValue = _brushSizeSlider.IntValue;
			PERSettings.SharedInstance.SetInt(BrushSliderValue, PERSettings.SharedInstance.BrushSliderValueKey);
			PERSettings.SharedInstance.Synchronize();
            _brushSizeStepperTextField.StringValue = "+" + BrushSliderValue.ToString() + "px";
        }

        /// <summary>
        /// Parses a typed size and writes it to the slider, the tool, the saved setting and the
        /// stepper, then reformats the field as "+Npx". Traces: "+42px" gives 42; "-5" gives 1; an
        /// empty field gives 1; "1234" gives 250; "abc" restores the current size unchanged.
        /// </summary>
        private void brushSizeStepperTextChanged(Object sender, EventArgs e){
            Console.WriteLine(_brushSizeStepperTextField.StringValue);
            bool containsOnlyNumbers = true;
            var text = _brushSizeStepperTextField.StringValue;
            // The "px" suffix is tested on the raw field text, and text keeps everything before
            // it, so "17px" becomes "17".
            if (_brushSizeStepperTextField.StringValue.EndsWith("px"))
            {
				text = _brushSizeStepperTextField.StringValue.Remove(_brushSizeStepperTextField.StringValue.Length - 2);
            }

            // A leading sign is then removed from the trimmed text, so "+42px" is checked as "42".
            if (_brushSizeStepperTextField.StringValue.StartsWith("-") || _brushSizeStepperTextField.StringValue.StartsWith("+"))
            {
                text = text.Remove(0, 1);
            }

            char[] charArray = text.ToCharArray();
            foreach (var charac in charArray)
            {
				// Only ASCII digits pass; a space, decimal point or any other character makes the
				// whole entry invalid.
				if ((charac < '0') || (charac > '9'))
				{
					containsOnlyNumbers = false;
                    break;
				}
            }

			if (containsOnlyNumbers && _brushSizeStepperTextField.StringValue.StartsWith("-"))
			{
				// A negative number is replaced by the minimum, 1; double.ToString of 1 gives "1",
				// which int.Parse below accepts.
				_brushSizeStepperTextField.StringValue = _brushSizeSlider.MinValue.ToString();
			}
            else if(!containsOnlyNumbers && _brushSizeStepperTextField.StringValue.StartsWith("-"))
            {
                // A negative non-number gets the slider's text, but containsOnlyNumbers is false,
                // so that value is never parsed and the field is reset from BrushSliderValue at
                // the end.
                _brushSizeStepperTextField.StringValue = _brushSizeSlider.StringValue;
            }
			else if (text == string.Empty)
			{
				// An empty or sign-only entry holds no characters, so the digit loop leaves
				// containsOnlyNumbers true and the minimum 1 is used.
				_brushSizeStepperTextField.StringValue = _brushSizeSlider.MinValue.ToString();
			}
			else if (text.Length > 3)
			{
				// Any entry longer than three characters is replaced by the maximum, 250; for a
				// non-numeric entry this is overwritten by the reset at the end.
				_brushSizeStepperTextField.StringValue = _brushSizeSlider.MaxValue.ToString();
			}
			else if (containsOnlyNumbers)
			{
				// Up to three digits are taken as typed, without the sign or suffix; the length
				// test is the only bound on them here.
				_brushSizeStepperTextField.StringValue = text;
			}

			// Whatever passed the checks is parsed from the field, which now holds the bounded
			// value or the bare digits of text. The slider, the
			// tool's brush size, the saved setting and the stepper are all updated together, so
			// they stay equal.
			if (containsOnlyNumbers)
			{
				_brushSizeSlider.IntValue = int.Parse(_brushSizeStepperTextField.StringValue);
				BrushSliderValue = _brushSizeSlider.IntValue;
				PERSettings.SharedInstance.SetInt(BrushSliderValue, PERSettings.SharedInstance.BrushSliderValueKey);
				PERSettings.SharedInstance.Synchronize();
				_brushSizeStepper.IntValue = BrushSliderValue;
			}
            else
            {
                // For invalid text, the slider is put back to the tool's current size, so nothing
                // is saved or changed.
                _brushSizeSlider.IntValue = BrushSliderValue;
            }

            // Always rewrites the field from BrushSliderValue, so the "+Npx" form comes back
            // whichever branch ran.
            _brushSizeStepperTextField.StringValue = "+" + BrushSliderValue.ToString()+"px";
        }

		/// <summary>
		/// Values start at 1, so a default-initialized value of 0 matches no member and no case in
		/// setUIForButtonSelection.
		/// </summary>
		public enum SELECTION_TYPE
		{
			LASSO_RECTANGLE = 1,
			LASSO_FREE = 2,
			LASSO_POLYGON = 3,
			BRUSH = 4,
            FIX = 5
		}
    }
}
