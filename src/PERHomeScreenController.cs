using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERHomeScreenController is the base controller class for the Home screen of the application.
	/// This class controls the all interactions for the Home screen and the objects within that screen.
	/// </summary>
	[Register("PERHomeScreenController")]
	public class PERHomeScreenController : NSViewController
	{
		#region Constructors
		public PERHomeScreenController(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public PERHomeScreenController(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		/// <summary>
		/// Loads the view from the nib named PERHomeScreen in the main bundle.
		/// </summary>
		public PERHomeScreenController() : base("PERHomeScreen", NSBundle.MainBundle)
		{
			Initialize();
		}

		void Initialize()
		{
		}
		#endregion
		//strongly typed view accessor
		public new PERHomeScreen View
		{
			get 
			{
				// updateUI runs on every read of View, so each access attaches its tab handlers
				// again and resets the screen to Recent Files.
				PERHomeScreen phsView = (PERHomeScreen)base.View;
				phsView.updateUI();
				return phsView; 
			}
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
