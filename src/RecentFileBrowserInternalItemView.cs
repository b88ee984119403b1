/*
 * The view class for the "RecentFileBrowserInternalItemView" nib. Its constructors call an empty
 * Initialize and it adds no behavior.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("RecentFileBrowserInternalItemView")]
	public class RecentFileBrowserInternalItemView : NSView
	{
		public RecentFileBrowserInternalItemView (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public RecentFileBrowserInternalItemView (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
	}
}
