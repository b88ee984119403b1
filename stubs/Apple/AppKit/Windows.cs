// Stand-in for Apple's AppKit NSWindow and NSScreen: a window is a plain object keeping its frame, content
// view and settings; showing it prints "window shown: <Title>" (nothing reaches a screen).
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSWindowOrderingMode : long { Below = -1, Out = 0, Above = 1 }

	public partial class NSScreen : NSObject
	{
		internal static readonly NSScreen Main = new NSScreen ();

		/// <summary>
		/// The screen size is fixed here, unlike AppKit, which reports the frame of the real
		/// display.
		/// </summary>
		public CGRect Frame => new CGRect (0, 0, 1440, 900);
		// the menu bar and the Dock are left out
		public CGRect VisibleFrame => new CGRect (0, 70, 1440, 805);
	}

	public partial class NSWindow
	{
		public static readonly NSString WillCloseNotification = new NSString ("NSWindowWillCloseNotification");

		// The stand-in keeps no title bar: the frame is the content rect.
		CGRect frame;
		NSView contentView;

		public NSWindow () { ContentView = new NSView (); }
		public NSWindow (IntPtr handle) : base (handle) { ContentView = new NSView (); }
		public NSWindow (NSCoder coder) : base (coder) { ContentView = new NSView (); }

		public virtual string Title { get; set; } = "";
		public virtual bool IsVisible { get; private set; }
		public virtual bool IsOpaque { get; set; } = true;
		public virtual NSColor BackgroundColor { get; set; }
		public virtual NSAppearance Appearance { get; set; }
		public virtual NSToolbar Toolbar { get; set; }
		public virtual bool AcceptsMouseMovedEvents { get; set; }
		public virtual bool CanBecomeMainWindow => true;
		public virtual NSScreen Screen => NSScreen.Main;
		public virtual CGRect Frame => frame;
		/// <summary>
		/// Always the window itself, unlike AppKit, which returns whichever responder currently has
		/// focus and the window only when none does.
		/// </summary>
		public virtual NSResponder FirstResponder => this;

		public virtual NSView ContentView {
			get => contentView;
			set {
				if (contentView != null)
					contentView.window = null;
				contentView = value;
				if (value == null)
					return;
				value.RemoveFromSuperview ();
				value.window = this;
				value.Frame = new CGRect (CGPoint.Empty, frame.Size);
			}
		}

		public virtual void SetFrame (CGRect frameRect, bool display)
		{
			frame = frameRect;
			if (contentView != null)
				contentView.Frame = new CGRect (CGPoint.Empty, frameRect.Size);
		}

		public virtual void SetFrameOrigin (CGPoint aPoint) => frame.Location = aPoint;

		public virtual void Center ()
		{
			var s = Screen.VisibleFrame;
			SetFrameOrigin (new CGPoint (s.X + (s.Width - frame.Width) / 2, s.Y + (s.Height - frame.Height) * 2 / 3));
		}

		public virtual void InvalidateCursorRectsForView (NSView aView) { }

		public virtual void MakeKeyAndOrderFront (NSObject sender) => Show (true);

		public virtual void OrderFront (NSObject sender) => Show (false);

		void Show (bool makeKey)
		{
			if (!IsVisible) {
				IsVisible = true;
				Console.WriteLine ("window shown: " + Title);
			}
			NSApplication.SharedApplication.WindowShown (this, makeKey);
		}

		public virtual void OrderOut (NSObject sender)
		{
			IsVisible = false;
			NSApplication.SharedApplication.WindowHidden (this);
		}

		public virtual void Close ()
		{
			NSNotificationCenter.DefaultCenter.PostNotificationName (WillCloseNotification, this);
			OrderOut (this);
		}
	}

	public partial class NSPanel
	{
		public NSPanel () { }

		public override bool CanBecomeMainWindow => false;
		public virtual bool FloatingPanel { get; set; }
	}
}
