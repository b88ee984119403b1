// Stand-in for Apple's AppKit NSView: a plain object keeping its frame and subview tree.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSView
	{
		readonly List<NSView> subviews = new List<NSView> ();
		CGRect frame;
		CGPoint boundsOrigin;

		public NSView () { }
		public NSView (IntPtr handle) : base (handle) { }
		public NSView (NSCoder coder) : base (coder) { }
		public NSView (CGRect frameRect) { frame = frameRect; }

		public virtual CGRect Frame {
			get => frame;
			set { SetFrameOrigin (value.Location); SetFrameSize (value.Size); }
		}

		public virtual CGRect Bounds {
			get => new CGRect (boundsOrigin, frame.Size);
			// Setting Bounds here resizes the frame; in AppKit it leaves the frame alone and
			// changes the scale of the view's coordinates instead.
			set { boundsOrigin = value.Location; SetFrameSize (value.Size); }
		}

		public virtual NSView[] Subviews => subviews.ToArray ();
		public virtual NSView Superview { get; private set; }
		public virtual bool Hidden { get; set; }

		public virtual void AddSubview (NSView view)
		{
			view.RemoveFromSuperview ();
			subviews.Add (view);
			view.Superview = this;
			view.DidMove (true);
		}

		public virtual void RemoveFromSuperview ()
		{
			if (Superview == null)
				return;
			Superview.subviews.Remove (this);
			Superview = null;
			DidMove (false);
		}
	}
}
