/*
 * A bare NSViewController registered as "RecentFileBrowserItemController". It has only the handle
 * constructor and no members of its own.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("RecentFileBrowserItemController")]
	public partial class RecentFileBrowserItemController : NSViewController
	{
		public RecentFileBrowserItemController (IntPtr handle) : base (handle)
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
