/*
 * Builds the about window's content when its nib loads and ties any closing of the window to the
 * end of a modal session. AwakeFromNib styles the content view, then fills the image, name,
 * version text, bottom bar, close button and link. It takes these from the shared image and
 * constant objects and from localized strings. The close button and the WillClose observer both
 * call StopModal, so control returns to whoever ran the window modally. PERHomeScreen does this
 * with RunModalForWindow.
 */
using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERAboutWindow is the base class for the about window of the application.
	/// This window is used to display version details about the application.
	/// </summary>
	[Register("PERAboutWindow")]
	public class PERAboutWindow : NSWindow
	{
		/// <summary>
		/// Token returned by AddObserver, kept so willClose can unregister with the same object.
		/// </summary>
		NSObject willCloseObserver;

		// OUTLETS
		#region outlets
		[Outlet]
		NSImageView applicationImage { get; set; }

		[Outlet]
		NSTextField applicationInfoLabel { get; set; }

		[Outlet]
		NSTextField applicationNameLabel { get; set; }

		[Outlet]
		NSView bottomView { get; set; }

		[Outlet]
		NSButton closeButton { get; set; }

		[Outlet]
		NSTextField linkTextField { get; set; }
		#endregion

		#region Constructors
        public PERAboutWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PERAboutWindow(NSCoder coder) : base(coder)
        {
        }
		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			// The content view is made layer-backed first, because its Layer is only set up once
			// WantsLayer is true.
			ContentView.WantsLayer = true;
			ContentView.Layer.BackgroundColor = NSColor.White.CGColor;
			this.Title = "About Window Title".ForKey();
			configureApplicationImage();
			configureApplicationName();
			configureApplicationInfoLabel();
			configureBottomView();
			// This window posting WillClose ends the modal session, so closing with the title bar
			// button also returns control to the caller of RunModalForWindow.
			willCloseObserver = NSNotificationCenter.DefaultCenter.AddObserver(NSWindow.WillCloseNotification, willClose, this);
			// SelectText gives the link field a field editor. The zero-length range at the end of
			// its text then moves the insertion point there, so the link text is not left
			// highlighted.
			linkTextField.SelectText(this);
			linkTextField.CurrentEditor.SelectedRange = new NSRange(linkTextField.StringValue.Length, 0);
        }

		void configureApplicationImage()
		{
			applicationImage.ImageScaling = NSImageScale.AxesIndependently;
			applicationImage.Image = ImageResource.SharedInstance().ABOUT_PHOTO_ERASER;
		}

		void configureApplicationName()
		{
			applicationNameLabel.StringValue = "SolneVo Photo Eraser".ForKey();
			applicationNameLabel.TextColor = NSColor.FromCGColor(PERConstants.sharedObject().SELECTION_BLUE_COLOR);
		}

		void configureApplicationInfoLabel()
		{
			// Reads CFBundleVersion from the bundle's Info.plist. The key must be present, because
			// ToString is called on the result with no null check.
			NSObject version = NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleVersion"));
			applicationInfoLabel.StringValue = string.Format("Version {0}".ForKey(), version.ToString()) + "\n" + "© 2016 Telranix".ForKey() + "\n" + "All rights reserved.".ForKey();
		}

		void configureBottomView()
		{
			bottomView.WantsLayer = true;
			bottomView.Layer.BackgroundColor = PERConstants.sharedObject().ABOUT_WINDOW_BOTTOM_VIEW_COLOR;
			closeButton.Cell = new NSButtonCell() 
			{ 
				BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().SELECTION_BLUE_COLOR),
				AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite("Close".ForKey())
			};
			closeButton.Activated += CloseButton_Activated;
			// Lets the field keep the attributes of the attributed link string assigned next.
			linkTextField.AllowsEditingTextAttributes = true;
			linkTextField.AttributedStringValue = PERConstants.sharedObject().getAttrStringLink("Go to website".ForKey(), PERConstants.sharedObject().TELRANIX_URL);
		}

		void CloseButton_Activated(object sender, EventArgs e)
		{
			// Close posts WillClose, so willClose has already run by the time the StopModal below
			// is reached.
			Close();
			NSApplication.SharedApplication.StopModal();
		}

		void willClose(NSNotification notification)
		{
			// Unregistering on the first close keeps this handler from running again for this
			// window.
			NSNotificationCenter.DefaultCenter.RemoveObserver(willCloseObserver);
			NSApplication.SharedApplication.StopModal();
		}

		/// <summary>
		/// Each outlet is disposed and nulled only if it is set, so a second call finds nothing
		/// left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (applicationImage != null)
			{
				applicationImage.Dispose();
				applicationImage = null;
			}
			if (applicationInfoLabel != null)
			{
				applicationInfoLabel.Dispose();
				applicationInfoLabel = null;
			}
			if (applicationNameLabel != null)
			{
				applicationNameLabel.Dispose();
				applicationNameLabel = null;
			}
			if (bottomView != null)
			{
				bottomView.Dispose();
				bottomView = null;
			}
			if (closeButton != null)
			{
				closeButton.Dispose();
				closeButton = null;
			}
			if (linkTextField != null)
			{
				linkTextField.Dispose();
				linkTextField = null;
			}
		}
    }
}
