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
		bool _uiUpdated;

		//strongly typed view accessor
		public new PERHomeScreen View
		{
			get 
			{
				// updateUI runs on the first read of View only, so its tab handlers are attached
				// once and later reads leave the shown tab as it is.
				PERHomeScreen phsView = (PERHomeScreen)base.View;
				if (!_uiUpdated)
				{
					_uiUpdated = true;
					phsView.updateUI();
				}
				return phsView; 
			}
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
