/*
 * Drives one menu button loaded from the "HomeMenuInternalButton" nib. Its selected flag controls
 * both the primary line's visibility and the button cell's on/off state. The title and text color
 * are rebuilt into the button's attributed title, and the line colors go straight to the outlet
 * boxes. A click sets the flag and then raises Clicked. Nothing here ever clears the flag, so
 * deselection has to come from outside. The setters write to outlets, so they should only be used
 * after the nib has loaded.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("HomeMenuInternalButtonController")]
	public partial class HomeMenuInternalButtonController : NSViewController
	{		
		#region Computed Properties
		public new HomeMenuInternalButton View {
			get { return (HomeMenuInternalButton)base.View; }
		}
		string _title;
		public string Title {
			get {
				return _title;
			}
			set {
				_title = value;

				// UpdateAlternativeTitle is empty, so only the default attributed title actually
				// changes.
				UpdateDefaultTitle();
				UpdateAlternativeTitle();
			}
		}

		bool _isSelected;
		public bool IsSelected {
			get {
				return _isSelected;
			}
			set {
				_isSelected = value;
				// The primary line is visible exactly when the button is selected.
				linePrimary.Hidden = !value;
				button.Cell.State = value ? NSCellStateValue.On : NSCellStateValue.Off;
			}
		}


		public event EventHandler Clicked;
		#endregion

		#region Constructors

		public HomeMenuInternalButtonController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public HomeMenuInternalButtonController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		public HomeMenuInternalButtonController () : base ("HomeMenuInternalButton", NSBundle.MainBundle)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// The outlet exists only from this point, so the click hookup has to happen here and
			// not in Initialize.
			button.Activated += OnClick;
		}
		#endregion

		#region Internal Functions

		public NSColor SecondaryLineColor {
			get {
				return this._secondaryLineColor;
			}
			set {
				this._secondaryLineColor = value;
				this.lineSecondary.FillColor = value;
			}
		}

		public NSColor PrimaryLineColor {
			get {
				return this._primaryLineColor;
			}
			set {
				this._primaryLineColor = value;
				this.linePrimary.FillColor = value;
			}
		}

		public NSColor DefaultTextColor {
			get {
				return this._defaultTextColor;
			}
			set {
				this._defaultTextColor = value;
				this.UpdateDefaultTitle();
			}
		}

		public NSColor AlternativeTextColor {
			get {
				return this._alternativeTextColor;
			}
			set {
				this._alternativeTextColor = value;
				this.UpdateAlternativeTitle();
			}
		}

		private void OnClick (object sender,EventArgs e)
		{
			// The flag is set before Clicked is raised, so handlers already see the button as
			// selected.
			this.IsSelected = true;
			this.Clicked?.Invoke (this, EventArgs.Empty);
		}
		#endregion

		#region Private vars

		private NSColor _secondaryLineColor;
		private NSColor _primaryLineColor;
		private NSColor _defaultTextColor;
		private NSColor _alternativeTextColor;
		#endregion

		#region Private Functions

		void UpdateDefaultTitle ()
		{
			// A null Title is drawn as an empty string, in 22-point left-aligned text using the
			// current DefaultTextColor.
			button.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite (
				this.Title ?? "", 22, this.DefaultTextColor, NSTextAlignment.Left, "Helvetica Neue Thin");
		}

		void UpdateAlternativeTitle ()
		{
		}
		#endregion

	}
}
