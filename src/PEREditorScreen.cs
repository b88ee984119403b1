/*
 * A bare NSView registered as "PEREditorScreen" so nibs can create it. Its constructors call an
 * empty Initialize and it adds no behavior.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using CoreAnimation;

namespace PhotoEraser.Mac
{
	[Register("PEREditorScreen")]
	public class PEREditorScreen : NSView
	{
		#region Computed Properties
		#endregion

		#region Constructors

		public PEREditorScreen (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public PEREditorScreen (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}
		#endregion
	}
}
