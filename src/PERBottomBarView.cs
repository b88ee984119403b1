/*
 * Builds a single shared bottom toolbar. It has a fixed-width strip of zoom controls centred in
 * the bar and two toggle buttons pinned at its right edge. setFrame stores the frame and then
 * calls InitialiseView, which creates every subview and constraint and finally registers for
 * notifications. The zoom buttons call straight into the shared PERImageDrawingView. The bar
 * listens for zoom-scale changes to rewrite its percentage title, and for the slider panel's close
 * notification to end that sheet. The panel toggles post show/hide notifications, and other code
 * can set their state back through the two public state-update methods.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	public class PERBottomBarView : NSView
	{
		#region Private variable declarations
		/// <summary>
		/// Holds the controller created by the most recent slider-button click;
		/// CloseSliderImageSheet closes whichever one is stored here.
		/// </summary>
		ImageVisibilityPercentageWindowController _sliderImageWindowController;
		NSButton _zoomSliderButton;
		NSButton _zoomInButton;
		NSButton _zoomOutButton;
		NSButton _actualSizeButton;
		NSButton _fitToViewButton;
		NSButton _hideShowBottomViewButton;
		NSButton _hideShowRightViewButton;
		NSView _contentView;
		/// <summary>
		/// Public so other classes can observe these names; the posted object is a boxed bool
		/// derived from the toggle state.
		/// </summary>
		public static string kHideShowRightPanelNotification = "HideShowRightPanelNotification";
		public static string kHideShowBottomPanelNotification = "HideShowBottomPanelNotification";
		#endregion

		#region Public variable declarations
		/// <summary>
		/// Creates the instance on the first call and returns that same instance afterwards; the
		/// constructor is private, so this is the only way to obtain one.
		/// </summary>
		public static PERBottomBarView sharedObject ()
		{
			if (singleInstance == null) {
				singleInstance = new PERBottomBarView ();
			}
			return singleInstance;
		}
		#endregion

		#region Constructor
		static PERBottomBarView singleInstance = null;

		/// <summary>
		/// Builds nothing; subviews are created later, when setFrame calls InitialiseView.
		/// </summary>
		PERBottomBarView ()
		{
		}
		#endregion

		#region Overriden methods
		/// <summary>
		/// Frame must be set before InitialiseView, because the content view height and every
		/// square button width are read from Frame.Height. Each call adds another full set of
		/// subviews, constraints and observers on top of any earlier ones.
		/// </summary>
		public void setFrame (CGRect frameRect)
		{
			Frame = frameRect;
			InitialiseView ();
		}
		#endregion

		#region Public methods
		public void InitialiseView ()
		{
			// The layer must exist before its colour and border can be set, which is why
			// WantsLayer comes first.
			WantsLayer = true;
			Layer.BackgroundColor = PERConstants.sharedObject ().DARK_BACKGROUND_COLOR;
			Layer.BorderWidth = 1;
			Layer.BorderColor = NSColor.Black.CGColor;
			// The order matters: the content view must exist before the zoom buttons go into it,
			// and each zoom button is anchored to the trailing edge of the one added before it.
			addContentView ();
			addZoomSliderButton ();
			addZoomOutButton ();
			addZoomInButton ();
			addActualSizeButton ();
			addFitToViewButton ();
			// The right toggle is added first because the bottom toggle's trailing edge is
			// constrained to this button's leading edge.
			addHideShowRightViewButton ();
			addHideShowBottomViewButton ();
			// Runs last so the title string and the slider button already exist when the first
			// zoom notification arrives.
			registerObservers ();
		}
		#endregion

		#region Registering observers
		void registerObservers ()
		{
            // Each zoom-scale change rewrites the percentage shown on the slider button.
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERImageDrawingView.kZoomScaleChangedNotification),
				updateImageSizePercentageTab);

            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(ImageVisibilityPercentageWindow.kCloseImageSliderPanelNotification),
				CloseSliderImageSheet);

		}
		#endregion

		#region Initialsing components
		void addContentView ()
		{
			// The starting frame is replaced by the constraints below once autoresizing
			// translation is turned off.
			_contentView = new NSView (new CGRect (0, 0, PERConstants.sharedObject ().BOTTOM_BAR_CONTENT_VIEW_WIDTH, Frame.Height));
			_contentView.WantsLayer = true;
			_contentView.Layer.BackgroundColor = PERConstants.sharedObject ().DARK_BACKGROUND_COLOR;
			AddSubview (_contentView);
			_contentView.TranslatesAutoresizingMaskIntoConstraints = false;
			// Centring on both axes keeps the zoom strip in the middle of the bar, whatever the
			// bar's width.
			AddConstraint (NSLayoutConstraint.Create (_contentView, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0));
			AddConstraint (NSLayoutConstraint.Create (_contentView, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0));
			// The height is fixed at the value Frame.Height had when this ran, so later frame
			// changes do not resize the strip.
			_contentView.AddConstraint (NSLayoutConstraint.Create (_contentView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, Frame.Height));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_contentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, PERConstants.sharedObject ().BOTTOM_BAR_CONTENT_VIEW_WIDTH));
		}

		void addZoomSliderButton ()
		{
			// The slider button is wider than the square buttons because it shows both an icon and
			// the percentage text.
			float sliderBtnWidth = 105f;
			_zoomSliderButton = new NSButton (new CGRect (0f, 0f, sliderBtnWidth, 0f));

            _zoomSliderButton.Cell = new NSButtonCell {
				Image = ImageResource.SharedInstance ().ZOOM_SELECT_ICON,
				ImagePosition = NSCellImagePosition.ImageLeft,
				ImageScale = NSImageScale.ProportionallyDown,
				BackgroundColor = NSColor.FromCGColor (PERConstants.sharedObject ().DARK_BACKGROUND_COLOR)
			};

			// Starts as just "%"; updateImageSizePercentageTab later replaces its characters in
			// place, so the white 15-point styling set here is kept.
			attrStringForZoomPercentageTitle = new NSMutableAttributedString (new NSAttributedString ("%", NSFont.FromFontName ("System Regular", 15),
                NSColor.White, NSColor.Clear, null, null, null, NSUnderlineStyle.None, NSUnderlineStyle.None, null, 0, null, null, false,
				null, NSLigatureType.Default, 0, 0, 0, 0, null, null, 0, null, null, false, NSTextLayoutOrientation.Horizontal, null, NSSpellingState.None));
			_zoomSliderButton.Cell.AttributedTitle = attrStringForZoomPercentageTitle;
            _zoomSliderButton.ShowsBorderOnlyWhileMouseInside = true;
            _zoomSliderButton.ToolTip = "Pan and Zoom".ForKey();

			_zoomSliderButton.Activated += zoomSliderBtnTapped;
			_contentView.AddSubview (_zoomSliderButton);
			_zoomSliderButton.TranslatesAutoresizingMaskIntoConstraints = false;
			// A constant of 1 leaves a one-point gap below the strip's top edge while the bottom
			// stays flush; every button in the bar uses the same inset.
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomSliderButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomSliderButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomSliderButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Leading, 1, 0));
			_zoomSliderButton.AddConstraint (NSLayoutConstraint.Create (_zoomSliderButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, sliderBtnWidth));
		}

		void addZoomOutButton ()
		{
            // The x of 100 has no effect, because the constraints below position the button.
            _zoomOutButton = new NSButton(new CGRect(100f, 0, Frame.Height, Frame.Height));
            _zoomOutButton.Cell = new NSButtonCell {
				Image = ImageResource.SharedInstance ().ZOOM_OUT_ICON,
				ImagePosition = NSCellImagePosition.ImageOnly,
				BackgroundColor = NSColor.FromCGColor (PERConstants.sharedObject ().DARK_BACKGROUND_COLOR),
				ImageScale = NSImageScale.ProportionallyDown
			};
            _zoomOutButton.ShowsBorderOnlyWhileMouseInside = true;
            _zoomOutButton.ToolTip = "Zoom out(Command+Minus)".ForKey();
			_zoomOutButton.Activated += zoomOutBtnTapped;
			// With the Command mask set, Command+Minus triggers this button just as a click does.
			_zoomOutButton.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
			_zoomOutButton.KeyEquivalent = "-";
			_contentView.AddSubview (_zoomOutButton);
			_zoomOutButton.TranslatesAutoresizingMaskIntoConstraints = false;
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomOutButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomOutButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomOutButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _zoomSliderButton, NSLayoutAttribute.Trailing, 1, 0));
			// The width equals the bar height at build time, which makes the button square.
			_zoomOutButton.AddConstraint (NSLayoutConstraint.Create (_zoomOutButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));
		}

		void addZoomInButton ()
		{
            _zoomInButton = new NSButton(new CGRect (0, 0, Frame.Height, Frame.Height));
            _zoomInButton.Cell = new NSButtonCell  {
				Image = ImageResource.SharedInstance ().ZOOM_IN_ICON,
				ImageScale = NSImageScale.ProportionallyDown,
                BackgroundColor = NSColor.DarkGray
			};
            _zoomInButton.ShowsBorderOnlyWhileMouseInside = true;
            _zoomInButton.ToolTip = "Zoom In(Command+Plus)".ForKey();
			_zoomInButton.Activated += zoomInBtnTapped;
			_zoomInButton.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
			// The key equivalent is the "+" character itself, together with the Command mask.
			_zoomInButton.KeyEquivalent = "+";
			_contentView.AddSubview (_zoomInButton);
			_zoomInButton.TranslatesAutoresizingMaskIntoConstraints = false;
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomInButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomInButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_zoomInButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _zoomOutButton, NSLayoutAttribute.Trailing, 1, 0));
			_zoomInButton.AddConstraint (NSLayoutConstraint.Create (_zoomInButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));
		}

		void addActualSizeButton ()
		{
            _actualSizeButton = new NSButton(new CGRect (0, 0, Frame.Height, Frame.Height));
            _actualSizeButton.Cell = new NSButtonCell   {
				Image = ImageResource.SharedInstance ().ACTUAL_SIZE_ICON,
				ImageScale = NSImageScale.ProportionallyDown,
                BackgroundColor = NSColor.FromCGColor ( PERConstants.sharedObject().DARK_BACKGROUND_COLOR)
			};
            _actualSizeButton.ShowsBorderOnlyWhileMouseInside = true;
            _actualSizeButton.ToolTip = "Actual Size (Command+1)".ForKey();
			_actualSizeButton.Activated += actualSizeBtnTapped;
			_actualSizeButton.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
			// Command+1 maps to the actual-size zoom.
			_actualSizeButton.KeyEquivalent = "1";
			_contentView.AddSubview (_actualSizeButton);
			_actualSizeButton.TranslatesAutoresizingMaskIntoConstraints = false;
			_contentView.AddConstraint (NSLayoutConstraint.Create (_actualSizeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_actualSizeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_actualSizeButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _zoomInButton, NSLayoutAttribute.Trailing, 1, 0));
			_actualSizeButton.AddConstraint (NSLayoutConstraint.Create (_actualSizeButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));

		}

		void addFitToViewButton ()
		{
            _fitToViewButton = new NSButton(new CGRect (0, 0, Frame.Height, Frame.Height));
            _fitToViewButton.Cell = new NSButtonCell{
				Image = ImageResource.SharedInstance ().FIT_SIZE_ICON,
				ImageScale = NSImageScale.ProportionallyDown,
                BackgroundColor = NSColor.DarkGray
			};
            _fitToViewButton.ShowsBorderOnlyWhileMouseInside = true;
            _fitToViewButton.ToolTip = "Fit (Command+0)".ForKey();
			_fitToViewButton.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
			_fitToViewButton.KeyEquivalent = "0";
			_fitToViewButton.Activated += fitInViewBtnTapped;
			_contentView.AddSubview (_fitToViewButton);
			_fitToViewButton.TranslatesAutoresizingMaskIntoConstraints = false;
			_contentView.AddConstraint (NSLayoutConstraint.Create (_fitToViewButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_fitToViewButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			_contentView.AddConstraint (NSLayoutConstraint.Create (_fitToViewButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _actualSizeButton, NSLayoutAttribute.Trailing, 1, 0));
			_fitToViewButton.AddConstraint (NSLayoutConstraint.Create (_fitToViewButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));
		}

		void addHideShowRightViewButton ()
		{
			// Added to the bar itself rather than the content view, so it follows the bar's right
			// edge rather than the centred strip.
			_hideShowRightViewButton = new NSButton (new CGRect (0, 0, Frame.Height, Frame.Height));
			_hideShowRightViewButton.Cell = new NSButtonCell{
				Image = ImageResource.SharedInstance ().RIGHT_PANEL_SHOW,
				AlternateImage = ImageResource.SharedInstance ().RIGHT_PANEL_HIDE,
				ImageScale = NSImageScale.ProportionallyDown,
				BackgroundColor = NSColor.DarkGray
			};
			// Sets the size on the image object taken from ImageResource.
			_hideShowRightViewButton.Cell.Image.Size = new CGSize(28, 28);
			// A toggle button flips between Off and On on each click and shows AlternateImage
			// while On.
			_hideShowRightViewButton.SetButtonType(NSButtonType.Toggle);
			_hideShowRightViewButton.ShowsBorderOnlyWhileMouseInside = true;
			_hideShowRightViewButton.ToolTip = "Show/Hide Panels".ForKey();
			_hideShowRightViewButton.Activated += _hideShowRightViewButton_Activated;
			AddSubview (_hideShowRightViewButton);
			_hideShowRightViewButton.TranslatesAutoresizingMaskIntoConstraints = false;
			AddConstraint (NSLayoutConstraint.Create (_hideShowRightViewButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 1));
			AddConstraint (NSLayoutConstraint.Create (_hideShowRightViewButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0));
			// A constant of -15 keeps the button 15 points in from the bar's trailing edge.
			AddConstraint (NSLayoutConstraint.Create (_hideShowRightViewButton, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, -15));
			_hideShowRightViewButton.AddConstraint (NSLayoutConstraint.Create (_hideShowRightViewButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));
		}

		void _hideShowRightViewButton_Activated (object sender, EventArgs e)
		{
			// Posts false when the button is On and true when it is Off.
			// RightPanelHideShowBtnStateUpdated(true) sets On, so the posted value is the opposite
			// of that isHidden flag. For example, a click that turns the button On posts false.
			NSNotificationCenter.DefaultCenter.PostNotificationName (kHideShowRightPanelNotification, NSObject.FromObject (_hideShowRightViewButton.State == NSCellStateValue.On ? false : true));
		}


		void addHideShowBottomViewButton ()
		{
			_hideShowBottomViewButton = new NSButton (new CGRect (0, 0, Frame.Height, Frame.Height));
			_hideShowBottomViewButton.Cell = new NSButtonCell{
				Image = ImageResource.SharedInstance ().BOTTOM_PANEL_SHOW,
				AlternateImage = ImageResource.SharedInstance ().BOTTOM_PANEL_HIDE,
				ImageScale = NSImageScale.ProportionallyDown,
				BackgroundColor = NSColor.DarkGray
			};
			_hideShowBottomViewButton.Cell.Image.Size = new CGSize(28, 28);
			_hideShowBottomViewButton.SetButtonType(NSButtonType.Toggle);
			_hideShowBottomViewButton.ShowsBorderOnlyWhileMouseInside = true;
			_hideShowBottomViewButton.ToolTip = "Show/Hide Filmstrip".ForKey();
			_hideShowBottomViewButton.Activated += _hideShowBottomViewButton_Activated;
			AddSubview (_hideShowBottomViewButton);
			_hideShowBottomViewButton.TranslatesAutoresizingMaskIntoConstraints = false;
			// These constraints tie the button's top and bottom to the content view, so its
			// vertical extent matches the zoom buttons'. They are added to the bar, which contains
			// both views.
			AddConstraint (NSLayoutConstraint.Create (_hideShowBottomViewButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Top, 1, 1));
			AddConstraint (NSLayoutConstraint.Create (_hideShowBottomViewButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _contentView, NSLayoutAttribute.Bottom, 1, 0));
			// A constant of 0 means no gap between this button and the right toggle.
			AddConstraint (NSLayoutConstraint.Create (_hideShowBottomViewButton, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, _hideShowRightViewButton, NSLayoutAttribute.Leading, 1, 0));
			_hideShowBottomViewButton.AddConstraint (NSLayoutConstraint.Create (_hideShowBottomViewButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Frame.Height));
		}

		void _hideShowBottomViewButton_Activated (object sender, EventArgs e)
		{
			// Uses the same mapping as the right toggle: On posts false and Off posts true.
			NSNotificationCenter.DefaultCenter.PostNotificationName (kHideShowBottomPanelNotification, NSObject.FromObject (_hideShowBottomViewButton.State == NSCellStateValue.On ? false : true));
		}
		#endregion
		#region Zoom btn methods

		#region Zoom-in button tap method
		/// <summary>
		/// All four zoom handlers forward to the shared drawing view and keep no state of their
		/// own.
		/// </summary>
		void zoomInBtnTapped (object sender, EventArgs e)
		{
			PERImageDrawingView.sharedObject ().ZoomIn ();
		}
		#endregion

		#region Zoom-out button tap method
		void zoomOutBtnTapped (object sender, EventArgs e)
		{
			PERImageDrawingView.sharedObject ().ZoomOut ();
		}
		#endregion

		#region Actual-size button tap method
		void actualSizeBtnTapped (object sender, EventArgs e)
		{
			PERImageDrawingView.sharedObject ().ZoomToOriginalSize ();
		}
		#endregion

		#region Fit-to-view button tap method
		void fitInViewBtnTapped (object sender, EventArgs e)
		{
			PERImageDrawingView.sharedObject ().ZoomToAspectFitInView ();
		}
		#endregion
		#endregion

		#region Zoom slider methods

		#region Slider button tap method
		void zoomSliderBtnTapped (object sender, EventArgs e)
		{
			// A new controller is made on every click, even when no sheet is shown, and it
			// replaces the stored one.
			_sliderImageWindowController = new ImageVisibilityPercentageWindowController ();
			// The sheet is attached to this view's window only when the drawing view has an image
			// loaded.
			if (PERImageDrawingView.sharedObject ().Image != null) {
				NSApplication.SharedApplication.BeginSheet (_sliderImageWindowController.Window, Window);
			}
		}
		#endregion

		#region Remove Slider view method

		/// <summary>
		/// Close the Slider with drawing view having some percentage as ZoomScale
		/// </summary>
		/// <param name="notification">Notification.</param>
		void CloseSliderImageSheet (NSNotification notification)
		{
			// Assumes zoomSliderBtnTapped has already stored a controller. It closes the
			// controller's window and then ends the sheet that was begun on it.
			_sliderImageWindowController.Close ();
			NSApplication.SharedApplication.EndSheet (_sliderImageWindowController.Window);
		}
		#endregion
		#endregion

		#region Zoom Percentage tab methods
		void updateImageSizePercentageTab (NSNotification notification)
		{
			// Replaces the whole text while the attributes of the first original character carry
			// over. The format drops trailing zeros and keeps at most two decimals, and the space
			// belongs to the format. For example, 1.5 becomes "1.5 %", 100 becomes "100 %", and
			// 1.234 becomes "1.23 %".
			attrStringForZoomPercentageTitle.Replace (new NSRange (0, attrStringForZoomPercentageTitle.Length), PERImageDrawingView.sharedObject ().ZoomScale.ToString ("#.## ") + "%");
			// Setting the title again makes the button show the edited string.
			_zoomSliderButton.Cell.AttributedTitle = attrStringForZoomPercentageTitle;
		}
		#endregion

		#region Hide/Show Bottom View Methods
		#region Frame Update Method
		/// <summary>
		/// Setting the cell state in code does not fire Activated, so the toggle changes without
		/// posting a show/hide notification. isHidden true maps to On.
		/// </summary>
		public void BottomPanelHideShowBtnStateUpdated (bool isHidden)
		{
			if (isHidden) {
				_hideShowBottomViewButton.Cell.State = NSCellStateValue.On;
			} else {
				_hideShowBottomViewButton.Cell.State = NSCellStateValue.Off;
			}
		}
		#endregion
		#endregion

		#region Hide/Show Right View Methods
		#region Frame Update Methods
		/// <summary>
		/// Works the same way as the bottom-panel method, but for the right toggle button.
		/// </summary>
		public void RightPanelHideShowBtnStateUpdated (bool isHidden)
		{
			if (isHidden) {
				_hideShowRightViewButton.Cell.State = NSCellStateValue.On;
			} else {
				_hideShowRightViewButton.Cell.State = NSCellStateValue.Off;
			}
		}
		#endregion
		#endregion

		#region Zoom tab declaration
		/// <summary>
		/// Stays null until addZoomSliderButton runs; updateImageSizePercentageTab edits it in
		/// place.
		/// </summary>
		NSMutableAttributedString attrStringForZoomPercentageTitle;
		#endregion
	}
}
