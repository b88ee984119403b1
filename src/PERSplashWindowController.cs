using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERSplashWindowController is the controller class for the PERSplashWindow.
	/// This class is the controller for the Splash window of the application.
	/// This window is displayed on the screen when the app launches.
	/// </summary>
	[Register("PERSplashWindowController")]
	public class PERSplashWindowController : NSWindowController
	{
		#region Constructors
		public PERSplashWindowController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PERSplashWindowController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the window from the nib named PERSplashWindow.
		/// </summary>
		public PERSplashWindowController() : base("PERSplashWindow")
		{
		}
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		//strongly typed window accessor
		public new PERSplashWindow Window
        {
            get { return (PERSplashWindow)base.Window; }
        }

		public override void WindowDidLoad()
		{
			// The window is stretched to cover its whole screen, with display set to true.
			Window.SetFrame(Window.Screen.Frame, true);
			// The window must be marked non-opaque and given a clear background, and its content
			// layer must be clear too, so that only the image's own pixels show over the desktop.
			Window.IsOpaque = false;
			Window.BackgroundColor = NSColor.Clear;
			Window.ContentView.WantsLayer = true;
			Window.ContentView.Layer.BackgroundColor = NSColor.Clear.CGColor;
		}
	}
}
