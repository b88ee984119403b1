/*
 * A layer-backed view that holds the recent-files collection view and its array controller, both
 * connected as nib outlets. SelectionIndex reads and writes the controller's selection directly.
 * On wake-up the view, its layer and the collection view are given clear backgrounds.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	[Register ("PERRecentFileBrowser")]
	public class PERRecentFileBrowser : NSView
	{
		private string _recentFileFolderPath;

		public nint SelectionIndex {
			get { return (nint)recentFileArrayController.SelectionIndex;  }
			// The value is cast to nuint, so a negative index wraps to a very large one.
			set { recentFileArrayController.SelectionIndex =(nuint)value; }
		}

		public string RecentFileFolderPath {
			get { return _recentFileFolderPath; }
			set { _recentFileFolderPath = value; }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// The view must be layer-backed before Layer is used, otherwise there is no layer
			// whose background can be set.
			WantsLayer = true;
			Layer.BackgroundColor = NSColor.Clear.CGColor;
			recentFilesCollectionView.BackgroundColors = new NSColor[] { NSColor.Clear };
		}

		#region Constructors

		// Called when created from unmanaged code
		public PERRecentFileBrowser (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PERRecentFileBrowser (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		#region Fields
		[Outlet]
		public AppKit.NSArrayController recentFileArrayController { get; set; }

		[Outlet]
		public AppKit.NSCollectionView recentFilesCollectionView { get; set; }
		/// <summary>
		/// Disposes each outlet that is set and nulls it, so a repeated call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (recentFileArrayController != null) {
				recentFileArrayController.Dispose ();
				recentFileArrayController = null;
			}

			if (recentFilesCollectionView != null) {
				recentFilesCollectionView.Dispose ();
				recentFilesCollectionView = null;
			}
		}
	    #endregion
	}
}
