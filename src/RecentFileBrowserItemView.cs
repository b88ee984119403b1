/*
 * Hosts the view of a RecentFileBrowserInternalItemViewController, pinned to all four edges, and
 * gives it the home-screen background and border colors. It exposes FileName, FileInfo and Icon as
 * exported key-value-observable properties. Each setter stores the value and forwards it into the
 * controller. FileName arrives as a plain string and is turned into 14-point centered attributed
 * text before it is forwarded.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("RecentFileBrowserItemView")]
	public class RecentFileBrowserItemView : NSView
	{
		#region Private vars
		private RecentFileBrowserInternalItemViewController _internalViewController;
		private RecentFileBrowserInternalItemView _internalView;
		#endregion

		#region Constructors

		public RecentFileBrowserItemView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public RecentFileBrowserItemView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		[Export ("initWithFrame:")]
		public RecentFileBrowserItemView (CGRect frameRect) : base (frameRect)
		{
			Initialize ();
		}

		void Initialize ()
		{
			//InternalController
			var viewController = new RecentFileBrowserInternalItemViewController ();
			_internalViewController = viewController;
			// Reading View loads the nib, so the controller's outlets and layers exist before the
			// color setters below use them.
			_internalView = viewController.View;

			this.AddSubview(_internalView);
			_internalView.TranslatesAutoresizingMaskIntoConstraints = false;
			this.AddConstraints(new[] {
				NSLayoutConstraint.Create(_internalView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,1,0),
				NSLayoutConstraint.Create(_internalView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this, NSLayoutAttribute.Trailing,1,0),
				NSLayoutConstraint.Create(_internalView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this, NSLayoutAttribute.Leading,1,0),
				NSLayoutConstraint.Create(_internalView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,1,0),
			});

			_internalViewController.BackgroundColor = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR;
			_internalViewController.BorderColor = PERConstants.sharedObject ().HOME_SCREEN_RECENT_ITEM_BORDER_COLOR;


		}


		#endregion

		#region Computed Properties
		
		private String _fileName;
		[Export("fileName")]
		public String FileName {
			get {
				return this._fileName;
			}
			set {
				// The Will/Did pair tells observers of "fileName" about the change. The key must
				// match the Export name.
				this.WillChangeValue("fileName");
				this._fileName = value;
				// The name is rebuilt into 14-point, centered, light text in the home-screen
				// selection color.
				_internalViewController.FileName = PERConstants.sharedObject().getAttrStringButtonTitleWhite (value, 14, NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR),NSTextAlignment.Center,"Helvetica Neue Light");
				this.DidChangeValue("fileName");
			}
		}

		private NSAttributedString _fileInfo;
		[Export("fileInfo")]
		public NSAttributedString FileInfo {
			get {
				return this._fileInfo;
			}
			set {
				this.WillChangeValue("fileInfo");
				this._fileInfo = value;
				// The inner controller ignores null. A null stored here is still returned by the
				// getter, while the card keeps showing the earlier info.
				_internalViewController.FileInfo = value;
				this.DidChangeValue("fileInfo");
			}
		}

		private NSImage _icon;
		[Export("icon")]
		public NSImage Icon {
			get {
				return this._icon;
			}
			set {
				this.WillChangeValue("icon");
				this._icon = value;
				// The icon is shown in the inner controller's image view.
				_internalViewController.Image = value;
				this.DidChangeValue("icon");
			}
		}

		#endregion
	}
}
