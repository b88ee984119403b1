/*
 * Wraps a view that it obtains from HomeMenuInternalButtonController, pins that view to all four
 * edges so it always fills this view, and forwards selection state, title and clicks between the
 * two. The outer view holds no state of its own: every property read or write passes straight
 * through to the controller. The properties are exported under Objective-C names and raise
 * key-value change notices, so nib bindings and observers see updates. Clicks arrive from the
 * controller and are raised again from this view.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Class to be referenced in the xib
	/// </summary>
    [Register("HomeMenuButton")]
	public class HomeMenuButton : NSView
	{
		HomeMenuInternalButton _internalButton;
        HomeMenuInternalButtonController _internalButtonController;

		public HomeMenuButton() : base()
		{
			Initialize();
		}

		public HomeMenuButton(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithFrame:")]
		public HomeMenuButton (CGRect frameRect) : base(frameRect)
		{
			Initialize();
		}

		/// <summary>
		/// Each constructor calls this, so the inner view and its constraints exist whether the
		/// view is made in code, from a native handle, or through initWithFrame.
		/// </summary>
		void Initialize()
        {
            _internalButtonController = new HomeMenuInternalButtonController();
            _internalButton = _internalButtonController.View;
			AddSubview(_internalButton);
			// Autoresizing-mask constraints would clash with the four edge constraints below, so
			// they are turned off before the constraints are added.
			_internalButton.TranslatesAutoresizingMaskIntoConstraints = false;

			// A multiplier of 1 and a constant of 0 make each inner edge equal to the matching
			// outer edge.
			AddConstraints (new NSLayoutConstraint [] {
				NSLayoutConstraint.Create(_internalButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_internalButton, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(_internalButton, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(_internalButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			});

            // Subscribing here means a click on the inner view reaches OnClick, which raises
            // Clicked from this view.
            _internalButtonController.Clicked += OnClick;
            _internalButtonController.DefaultTextColor = NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_COLOR);
            _internalButtonController.AlternativeTextColor = NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR);
		}

		#region Exposed properties

		[Export("isSelected")]
		public bool IsSelected
		{
			get {
				return _internalButtonController.IsSelected;
			}
			set {
				// The Will/Did pair around the write lets key-value observers of "isSelected" see
				// the change. The key must match the Export name.
				WillChangeValue ("isSelected");
                _internalButtonController.IsSelected = value;
                DidChangeValue ("isSelected");
			}
		}

		[Export("title")]
		public string Title
		{
			get
			{
				return _internalButtonController.Title;
			}
			set {
				// The same change-notice pattern as IsSelected, keyed by the exported name
				// "title".
				WillChangeValue ("title");
                _internalButtonController.Title = value;
                DidChangeValue ("title");
			}
		}
		#endregion

		#region Events
        public event EventHandler Clicked;

        void OnClick(object sender, EventArgs e)
        {
            // The sender becomes this view rather than the controller, so handlers see the control
            // they subscribed to.
            Clicked?.Invoke(this, e);
        }
		#endregion
	}

	/// <summary>
	/// This view is a button that is being used at the home screen.
	/// </summary>
    [Register("HomeMenuInternalButton")]
	public class HomeMenuInternalButton : NSView
	{
		public HomeMenuInternalButton (IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public HomeMenuInternalButton (NSCoder coder) : base (coder)
		{
			Initialize();
		}

		void Initialize()
        {
		}
	}
}
