// Stand-in for Apple's AppKit NSResponder and NSView: event handlers, drawing, layers, tracking
// areas, cursor rects and coordinate conversion along the superview chain (y up unless flipped).
using System;
using System.Collections.Generic;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSResponder
	{
		public virtual NSResponder NextResponder { get; set; }
		public virtual bool AcceptsFirstResponder () => false;
		public virtual bool BecomeFirstResponder () => true;
		public virtual void MouseDown (NSEvent theEvent) => NextResponder?.MouseDown (theEvent);
		public virtual void MouseUp (NSEvent theEvent) => NextResponder?.MouseUp (theEvent);
		public virtual void MouseDragged (NSEvent theEvent) => NextResponder?.MouseDragged (theEvent);
		public virtual void MouseMoved (NSEvent theEvent) => NextResponder?.MouseMoved (theEvent);
		public virtual void MouseEntered (NSEvent theEvent) => NextResponder?.MouseEntered (theEvent);
		public virtual void MouseExited (NSEvent theEvent) => NextResponder?.MouseExited (theEvent);
		public virtual void ScrollWheel (NSEvent theEvent) => NextResponder?.ScrollWheel (theEvent);
	}

	public enum NSViewLayerContentsRedrawPolicy : long { Never, OnSetNeedsDisplay, DuringViewResize, BeforeViewResize, Crossfade }

	[Flags]
	public enum NSViewResizingMask : ulong { NotSizable = 0, MinXMargin = 1, WidthSizable = 2, MaxXMargin = 4, MinYMargin = 8, HeightSizable = 16, MaxYMargin = 32 }

	public partial class NSAppearance
	{
		public static readonly NSString NameVibrantDark = new NSString ("NSAppearanceNameVibrantDark");
		/// <summary>
		/// Any name, known or not, gives a new blank NSAppearance here, unlike AppKit, which
		/// returns the named system appearance and null for a name it does not know.
		/// </summary>
		public static NSAppearance GetAppearance (NSString name) => new NSAppearance ();
	}

	public partial class NSView
	{
		public static readonly NSString FrameChangedNotification = new NSString ("NSViewFrameDidChangeNotification");

		NSWindow ownWindow;
		// the window helper sets this on a window's content view; subviews find it up the chain
		internal NSWindow window {
			get => ownWindow;
			set {
				ownWindow = value;
				MovedToWindow ();
			}
		}
		CALayer layer;
		bool wantsLayer, needsDisplay, displayQueued;

		public virtual NSWindow Window => window ?? Superview?.Window;
		public override NSResponder NextResponder {
			get => base.NextResponder ?? (NSResponder)Superview ?? Window;
			set => base.NextResponder = value;
		}
		public virtual bool IsFlipped => false;
		public virtual bool PostsFrameChangedNotifications { get; set; } = true;
		public virtual bool AutoresizesSubviews { get; set; } = true;
		public virtual NSViewResizingMask AutoresizingMask { get; set; }
		public virtual NSViewLayerContentsRedrawPolicy LayerContentsRedrawPolicy { get; set; }
		public virtual string ToolTip { get; set; }

		public virtual void SetFrameSize (CGSize newSize)
		{
			var old = frame.Size;
			frame.Size = newSize;
			if (old == newSize)
				return;
			if (AutoresizesSubviews)
				foreach (var v in subviews)
					if (v.TranslatesAutoresizingMaskIntoConstraints)
						v.ResizeWithOldSuperviewSize (old);
			LayoutConstrained ();
			if (Window != null)
				GeometryChanged ();
			FrameDidChange ();
		}

		public virtual void SetBoundsOrigin (CGPoint newOrigin) => boundsOrigin = newOrigin;

		public virtual void SetFrameOrigin (CGPoint newOrigin)
		{
			if (frame.Location == newOrigin)
				return;
			frame.Location = newOrigin;
			FrameDidChange ();
		}

		void FrameDidChange ()
		{
			if (Superview is NSClipView clip && clip.DocumentView == this)
				clip.DocumentFrameChanged ();
			if (PostsFrameChangedNotifications)
				NSNotificationCenter.DefaultCenter.PostNotificationName (FrameChangedNotification, this);
		}

		public virtual void ResizeWithOldSuperviewSize (CGSize oldSize)
		{
			var m = AutoresizingMask;
			var f = frame;
			var s = Superview.frame.Size;
			Resize (ref f.Location.X, ref f.Size.Width, s.Width - oldSize.Width, m.HasFlag (NSViewResizingMask.MinXMargin), m.HasFlag (NSViewResizingMask.WidthSizable), m.HasFlag (NSViewResizingMask.MaxXMargin));
			Resize (ref f.Location.Y, ref f.Size.Height, s.Height - oldSize.Height, m.HasFlag (NSViewResizingMask.MinYMargin), m.HasFlag (NSViewResizingMask.HeightSizable), m.HasFlag (NSViewResizingMask.MaxYMargin));
			Frame = f;
		}

		// spreads the superview's growth d evenly over the flexible parts (margin before, size, margin after)
		static void Resize (ref nfloat origin, ref nfloat size, nfloat d, bool minMargin, bool sizable, bool maxMargin)
		{
			int n = (minMargin ? 1 : 0) + (sizable ? 1 : 0) + (maxMargin ? 1 : 0);
			if (n == 0 || d == 0)
				return;
			if (minMargin)
				origin += d / n;
			if (sizable)
				size = (nfloat)Math.Max (0, (double)(size + d / n));
		}

		public virtual bool PerformKeyEquivalent (NSEvent theEvent) => false;

		public virtual void AddSubview (NSView aView, NSWindowOrderingMode place, NSView otherView)
		{
			AddSubview (aView);
			int at = otherView == null ? (place == NSWindowOrderingMode.Below ? 0 : subviews.Count - 1) : subviews.IndexOf (otherView) + (place == NSWindowOrderingMode.Above ? 1 : 0);
			subviews.Remove (aView);
			subviews.Insert (Math.Max (0, Math.Min (at, subviews.Count)), aView);
		}

		public virtual void ViewDidMoveToSuperview () { }
		public virtual void ViewDidMoveToWindow () { }

		void DidMove (bool added)
		{
			ViewDidMoveToSuperview ();
			if (Window != null || !added)
				MovedToWindow ();
		}

		// what AppKit redoes when a view in a window changes size: tracking areas and cursor rects
		void GeometryChanged ()
		{
			UpdateTrackingAreas ();
			DiscardCursorRects ();
			ResetCursorRects ();
		}

		void MovedToWindow ()
		{
			ViewDidMoveToWindow ();
			if (Window != null)
				GeometryChanged ();
			foreach (var v in subviews)
				v.MovedToWindow ();
		}

		#region Drawing and layers
		public virtual bool WantsLayer {
			get => wantsLayer;
			set {
				wantsLayer = value;
				if (value && layer == null)
					layer = new CALayer ();
			}
		}

		public virtual CALayer Layer {
			get {
				if (layer != null)
					layer.Frame = frame;
				return layer;
			}
			set => layer = value;
		}

		public virtual bool NeedsDisplay {
			get => needsDisplay;
			set {
				needsDisplay = value;
				if (value && !displayQueued && Window != null) {
					displayQueued = true;
					BeginInvokeOnMainThread (() => {
						displayQueued = false;
						try {
							DisplayIfNeeded ();
						} catch (Exception e) {
							// AppKit logs an exception thrown while drawing and goes on
							Console.Error.WriteLine (GetType ().Name + " drawing: " + e);
						}
					});
				}
			}
		}

		public virtual void DrawRect (CGRect dirtyRect) { }

		public virtual void DisplayIfNeeded ()
		{
			if (needsDisplay)
				Display ();
			foreach (var v in subviews)
				v.DisplayIfNeeded ();
		}

		// draws the view into a bitmap of its own size; nothing reaches a screen
		public virtual void Display ()
		{
			needsDisplay = false;
			int w = (int)Math.Ceiling ((double)frame.Width), h = (int)Math.Ceiling ((double)frame.Height);
			if (Hidden || w <= 0 || h <= 0)
				return;
			using (var ctx = new CGBitmapContext (null, w, h, 8, w * 4, CGColorSpace.CreateDeviceRGB (), CGImageAlphaInfo.PremultipliedLast)) {
				var saved = NSGraphicsContext.CurrentContext;
				NSGraphicsContext.CurrentContext = new NSGraphicsContext (ctx);
				try {
					ctx.TranslateCTM (-boundsOrigin.X, -boundsOrigin.Y);
					DrawRect (Bounds);
				} finally {
					NSGraphicsContext.CurrentContext = saved;
				}
			}
		}
		#endregion

		#region Tracking areas and cursor rects
		/// <summary>
		/// These keep nothing: a tracking area or cursor rect added here is not stored, so no
		/// mouse-entered, mouse-exited or cursor change comes from it, unlike AppKit, which
		/// registers them with the window; GeometryChanged still calls UpdateTrackingAreas and
		/// ResetCursorRects as hooks for subclasses.
		/// </summary>
		public virtual void AddTrackingArea (NSTrackingArea trackingArea) { }
		public virtual void RemoveTrackingArea (NSTrackingArea trackingArea) { }
		public virtual void UpdateTrackingAreas () { }
		public virtual void AddCursorRect (CGRect aRect, NSCursor cursor) { }
		public virtual void DiscardCursorRects () { }
		public virtual void ResetCursorRects () { }
		#endregion

		#region Coordinates
		public virtual NSView HitTest (CGPoint aPoint)
		{
			if (Hidden || !frame.Contains (aPoint))
				return null;
			var p = FromSuper (aPoint);
			for (int i = subviews.Count - 1; i >= 0; i--) {
				var hit = subviews [i].HitTest (p);
				if (hit != null)
					return hit;
			}
			return this;
		}

		public CGPoint ConvertPointToView (CGPoint aPoint, NSView aView) => aView == null ? ToWindow (aPoint) : aView.FromWindow (ToWindow (aPoint));
		public CGPoint ConvertPointFromView (CGPoint aPoint, NSView aView) => FromWindow (aView == null ? aPoint : aView.ToWindow (aPoint));
		public CGRect ConvertRectToView (CGRect aRect, NSView aView) => ConvertRect (aRect, p => ConvertPointToView (p, aView));
		public CGRect ConvertRectFromView (CGRect aRect, NSView aView) => ConvertRect (aRect, p => ConvertPointFromView (p, aView));

		static CGRect ConvertRect (CGRect r, Func<CGPoint, CGPoint> convert)
		{
			var a = convert (r.Location);
			var b = convert (new CGPoint (r.Right, r.Bottom));
			return new CGRect ((nfloat)Math.Min ((double)a.X, (double)b.X), (nfloat)Math.Min ((double)a.Y, (double)b.Y), (nfloat)Math.Abs ((double)(b.X - a.X)), (nfloat)Math.Abs ((double)(b.Y - a.Y)));
		}

		CGPoint ToSuper (CGPoint p) => new CGPoint (frame.X + p.X - boundsOrigin.X, IsFlipped ? frame.Y + frame.Height - (p.Y - boundsOrigin.Y) : frame.Y + p.Y - boundsOrigin.Y);
		CGPoint FromSuper (CGPoint p) => new CGPoint (p.X - frame.X + boundsOrigin.X, (IsFlipped ? frame.Y + frame.Height - p.Y : p.Y - frame.Y) + boundsOrigin.Y);

		CGPoint ToWindow (CGPoint p)
		{
			for (var v = this; v != null; v = v.Superview)
				p = v.ToSuper (p);
			return p;
		}

		CGPoint FromWindow (CGPoint p)
		{
			var chain = new Stack<NSView> ();
			for (var v = this; v != null; v = v.Superview)
				chain.Push (v);
			foreach (var v in chain)
				p = v.FromSuper (p);
			return p;
		}
		#endregion
	}
}
