using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERAboutWindowController is the controller class for the PERAboutWindow.
	/// This class is the controller for the about window of the application.
	/// This window is used to display version details about the application.
	/// </summary>
	[Register("PERAboutWindowController")]
	public class PERAboutWindowController : NSWindowController
	{
		#region Constructors
		public PERAboutWindowController(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PERAboutWindowController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Loads the window from the nib named PERAboutWindow.
		/// </summary>
		public PERAboutWindowController() : base("PERAboutWindow")
		{
		}
		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}

		//strongly typed window accessor
		public new PERAboutWindow Window
        {
            get { return (PERAboutWindow)base.Window; }
        }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
