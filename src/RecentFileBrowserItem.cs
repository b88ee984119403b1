/*
 * A bare NSView registered as "RecentFileBrowserItem". It has only the handle constructor, and all
 * of its regions are empty.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("RecentFileBrowserItem")]
	public partial class RecentFileBrowserItem : NSView
	{
		public RecentFileBrowserItem (IntPtr handle) : base (handle)
		{
		}
		
		#region Constructors
		#endregion

		#region Computed Properties
		#endregion

		#region Public Functions
		#endregion

		#region Private Functions
		#endregion
	}
}
