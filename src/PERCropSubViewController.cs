/*
 * Builds the crop options panel: a layer-backed view holding a label, a read-only aspect-ratio
 * combo box and a Done button, laid out with Auto Layout constraints. One shared instance is
 * reached through sharedObject; SetFrame must run before the view is first loaded, since LoadView
 * sizes the root view from the stored frame. Picking a preset writes its aspect ratio to the
 * drawing view's crop tool and redraws it. The last entry opens a modal dialog for a custom ratio.
 * Done asks the drawing view to crop.
 */
using System;
using System.Linq;
using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
    [Register("PERCropSubViewController")]
    public class PERCropSubViewController : NSViewController
    {
        NSTextField        _aspectRatioLabel;
        NSComboBox         _aspectRatioComboBox;
        NSButton           _doneButton;
        NSButton           _checkBoxButton;
        
        /// <summary>
        /// Size of the root view, read only in LoadView; until SetFrame is called it stays an empty
        /// rectangle.
        /// </summary>
        CGRect             _frame;

        static PERCropSubViewController singleInstance;
		
		#region Singleton
		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call.
		/// </summary>
		public static PERCropSubViewController sharedObject()
		{
			if (singleInstance == null) {
                singleInstance = new PERCropSubViewController();
			}
			
			return singleInstance;
		}

        private PERCropSubViewController()
        {
		}
        #endregion
		
		private PERCropSubViewController(CGRect frame) : base(null, null)
		{
			this._frame = frame;
		}

		/// <summary>
		/// Only stores the rectangle, so it affects the view only if called before LoadView runs.
		/// </summary>
		public void SetFrame(CGRect frame)
		{
			this._frame = frame;
		}

		#region ViewController
		/// <summary>
		/// Subviews are configured in this order because the later constraints refer to earlier
		/// controls. Reset runs last because it returns early while the combo box is still null.
		/// </summary>
		public override void LoadView()
		{
			View = new NSView(_frame);
			configureAspectRatioLabel();
			configureAspectRatioComboBox();
			configureDoneButton();
			
			// WantsLayer is set first so that View.Layer exists when its background color is
			// assigned on the next line.
			View.WantsLayer = true;
			View.Layer.BackgroundColor = PERConstants.sharedObject().BACKGROUND_COLOR;
			
			this.Reset();
		}

		private void configureAspectRatioLabel()
		{
			// The starting frame is replaced by the constraints below once autoresizing-mask
			// translation is turned off.
			this._aspectRatioLabel = new NSTextField(new CGRect(5, 90, 100, 25));
            this._aspectRatioLabel.AttributedStringValue = PERConstants.sharedObject().getAttrStringButtonTitleWhite(LocalizationExtensions.ForKey("Aspect Ratio"), PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE + 1, NSColor.White, NSTextAlignment.Left);
			this._aspectRatioLabel.Bezeled = false;
			this._aspectRatioLabel.Editable = false;
			this._aspectRatioLabel.DrawsBackground = false;

			View.AddSubview(_aspectRatioLabel);

			this._aspectRatioLabel.TranslatesAutoresizingMaskIntoConstraints = false;
			// Pins the label 5 points below the top edge and 10 in from the leading edge, at a
			// fixed width of 100.
			View.AddConstraint(NSLayoutConstraint.Create(_aspectRatioLabel, NSLayoutAttribute.Top   , NSLayoutRelation.Equal, View, NSLayoutAttribute.Top   , 1, 5));
			View.AddConstraint(NSLayoutConstraint.Create(_aspectRatioLabel, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View, NSLayoutAttribute.Leading, 1, 10));
			_aspectRatioLabel.AddConstraint(NSLayoutConstraint.Create(_aspectRatioLabel, NSLayoutAttribute.Width , NSLayoutRelation.Equal , null, NSLayoutAttribute.NoAttribute, 0, 100));
		}

		private void configureAspectRatioComboBox()
		{
			this._aspectRatioComboBox = new NSComboBox(new CGRect(0, 70, 250, 30));
			this._aspectRatioComboBox.Editable = false;

			View.AddSubview(_aspectRatioComboBox);

			this._aspectRatioComboBox.TranslatesAutoresizingMaskIntoConstraints = false;
			View.AddConstraint(NSLayoutConstraint.Create(_aspectRatioComboBox, NSLayoutAttribute.Top   , NSLayoutRelation.Equal, _aspectRatioLabel, NSLayoutAttribute.Bottom, 1, 10));
			View.AddConstraint(NSLayoutConstraint.Create(_aspectRatioComboBox, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View          , NSLayoutAttribute.Leading, 1, 10));
			// The width is computed once from the root frame, e.g. a 250-wide frame gives 230,
			// leaving 10 points on each side; it does not follow later resizes.
			_aspectRatioComboBox.AddConstraint(NSLayoutConstraint.Create(_aspectRatioComboBox, NSLayoutAttribute.Width , NSLayoutRelation.Equal , null, NSLayoutAttribute.NoAttribute, 0, View.Frame.Width-20));
		
            this._aspectRatioComboBox.SelectionChanged += _aspectRatioComboBox_SelectionChanged;
		}

        private void configureCheckBoxButton()
        {
            this._checkBoxButton = new NSButton(new CGRect(0, 40, 250, 20));
            this._checkBoxButton.Title = LocalizationExtensions.ForKey("Lock");
            this._checkBoxButton.SetButtonType(NSButtonType.Switch);
            View.AddSubview(_checkBoxButton);
            
            this._checkBoxButton.TranslatesAutoresizingMaskIntoConstraints = false;
            View.AddConstraint(NSLayoutConstraint.Create(_checkBoxButton, NSLayoutAttribute.Top   , NSLayoutRelation.Equal, _aspectRatioComboBox, NSLayoutAttribute.Bottom, 1, 10));
            View.AddConstraint(NSLayoutConstraint.Create(_checkBoxButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, View               , NSLayoutAttribute.Leading, 1, 10));
            _checkBoxButton.AddConstraint(NSLayoutConstraint.Create(_checkBoxButton, NSLayoutAttribute.Width , NSLayoutRelation.Equal , null, NSLayoutAttribute.NoAttribute, 0, 100));
        }

		private void configureDoneButton()
		{
			this._doneButton = new NSButton(new CGRect(0, 10, 250, 25));
            this._doneButton.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(LocalizationExtensions.ForKey("Done"), PERConstants.sharedObject().RIGHT_PANEL_SUBVIEW_FONT_SIZE, NSColor.White, NSTextAlignment.Center, PERConstants.sharedObject().FONT_FOR_BUTTONS);
			this._doneButton.Cell.BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().SELECTION_BLUE_COLOR);
			this._doneButton.Cell.ShowsBorderOnlyWhileMouseInside = true;
			View.AddSubview(_doneButton);
			
			this._doneButton.TranslatesAutoresizingMaskIntoConstraints = false;
			// The button hangs 20 points under the combo box, is centered horizontally, and has a
			// fixed size of 85 by 35.
			View.AddConstraint(NSLayoutConstraint.Create(_doneButton, NSLayoutAttribute.Top , NSLayoutRelation.Equal, _aspectRatioComboBox, NSLayoutAttribute.Bottom, 1, 20));
			View.AddConstraint(NSLayoutConstraint.Create(_doneButton, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, View               , NSLayoutAttribute.CenterX, 1, 0));
			_doneButton.AddConstraint(NSLayoutConstraint.Create(_doneButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal , null, NSLayoutAttribute.NoAttribute, 0, 85));
			_doneButton.AddConstraint(NSLayoutConstraint.Create(_doneButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal , null, NSLayoutAttribute.NoAttribute, 0, 35));
			
			this._doneButton.Activated += (sender, e) => {
				PERImageDrawingView.sharedObject().Crop();
			};
		}
		
        #endregion

		#region Custom Methods
		/// <summary>
		/// Combo entries mirror CropOptionList in the same order, with one extra last entry. With 3
		/// options, indices 0 to 2 pick a preset and index 3 opens the custom dialog. A negative
		/// index means nothing is selected, so nothing happens.
		/// </summary>
		void _aspectRatioComboBox_SelectionChanged(object sender, EventArgs e)
		{
			if (this._aspectRatioComboBox.SelectedIndex >= 0) {
				if (this._aspectRatioComboBox.Count - 1 != this._aspectRatioComboBox.SelectedIndex) {
					// The combo index is used directly as the list index, which only holds while
					// the combo box was filled from this same list.
					var cropOption = PERImageDrawingView.sharedObject().CropTool.CropOptionList.Array.GetItem<PERCropOption>((nuint)this._aspectRatioComboBox.SelectedIndex);
                    PERImageDrawingView.sharedObject().CropTool.AspectRatio = cropOption.AspectRatio;

					// Marks the drawing view for redraw so that the new ratio shows.
					PERImageDrawingView.sharedObject().NeedsDisplay = true;
				}
				else if (this._aspectRatioComboBox.Count - 1 == this._aspectRatioComboBox.SelectedIndex) {
                    var windowCtrl = new PERCustomCropWindowController();//call window component
                    // Centers the dialog on the parent window, taking half of each difference in
                    // width and height from the parent's origin.
                    windowCtrl.Window.SetFrameOrigin(new CGPoint(View.Window.Frame.X + (View.Window.Frame.Width/2) - (windowCtrl.Window.Frame.Width/2), View.Window.Frame.Y + (View.Window.Frame.Height/2) - (windowCtrl.Window.Frame.Height/2)));
					// Runs a modal session on the dialog window and blocks here until that session
					// ends.
					NSApplication.SharedApplication.RunModalForWindow(windowCtrl.Window);
				}
			}
		}
		
		public void Reset()
		{
			// Refills the choices and selects index 1, but only when the list has at least two
			// options; otherwise no entry is selected.
			ReloadAspectRatioComboBox(1);
        }
		
		/// <summary>
		/// Does nothing before the view has loaded. The default of -1, or any index outside the
		/// preset range, leaves no selection, and the custom entry can never be selected from here.
		/// </summary>
		public void ReloadAspectRatioComboBox(int selectedIndex = -1)
		{
			if (this._aspectRatioComboBox != null)
			{
				// Clears the old entries first so that repeated reloads do not pile up duplicates.
				this._aspectRatioComboBox.RemoveAll();
				
                var list = PERImageDrawingView.sharedObject().CropTool.CropOptionList.Array;
                for (nuint i = 0; i < list.Count; i++) {
                    this._aspectRatioComboBox.Add(new NSString(list.GetItem<PERCropOption>(i).Name));
                }
			
				this._aspectRatioComboBox.Add(new NSString(LocalizationExtensions.ForKey("Enter Custom...")));

                if (selectedIndex >= 0 && selectedIndex < (int)list.Count) {
                    this._aspectRatioComboBox.SelectItem(selectedIndex);
				}
			}
		}
		#endregion
    }
}
