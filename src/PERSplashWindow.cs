using System;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERSplashWindow is the base class for the splash window of the application.
	/// This window is displayed on the screen when the app launches.
	/// </summary>
	[Register("PERSplashWindow")]
	public class PERSplashWindow : NSWindow
	{
		#region outlets
		[Outlet]
		NSImageView splashImage { get; set; }
		#endregion
        #region Constructors
        public PERSplashWindow(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PERSplashWindow(NSCoder coder) : base(coder)
        {
        }
		#endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
			// The image is set in code rather than in the nib, and the outlet must be connected or
			// this line throws.
			splashImage.Image = ImageResource.SharedInstance().SPLASH_SCREEN_IMAGE;
        }

		void ReleaseDesignerOutlets()
		{
			if (splashImage != null)
			{
				splashImage.Dispose();
				splashImage = null;
			}
		}
    }
}
