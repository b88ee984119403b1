using System;

using Foundation;
using AppKit;
using CoreFoundation;

namespace PhotoEraser.Mac
{
	// The strongly typed NSWindowController
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public MainWindowController (IntPtr handle) : base (handle)
		{
			initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public MainWindowController (NSCoder coder) : base (coder)
		{
			initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public MainWindowController () : base ("MainWindow")
		{
			initialize ();
		}
		
		// Shared initialization code
		void initialize ()
		{
			// Every constructor path runs this, so the settings defaults exist before the window
			// is used, whichever way the controller is created.
			PERSettings.SharedInstance.AddPERSettingVariablesIfNotExists ();
		}

		#endregion

		//strongly typed window accessor
		public new MainWindow Window {
			get {
				// The cast throws if the nib's window is not a MainWindow.
				return (MainWindow)base.Window;
			}
		}

		public override void AwakeFromNib() {
			base.AwakeFromNib ();
		}

		public override void WindowDidLoad ()
		{
			// Fills the screen's visible area, which leaves out the menu bar and Dock, rather than
			// the full screen frame.
			Window.SetFrame (Window.Screen.VisibleFrame, true);
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
