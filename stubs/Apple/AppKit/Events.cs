// Stand-in for Apple's AppKit NSEvent, NSTrackingArea and NSCursor: plain objects; NSEvent has the
// factory a caller uses to hand a mouse event to a view.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public enum NSEventType : ulong {
		LeftMouseDown = 1, LeftMouseUp = 2, RightMouseDown = 3, RightMouseUp = 4, MouseMoved = 5, LeftMouseDragged = 6,
		RightMouseDragged = 7, MouseEntered = 8, MouseExited = 9, KeyDown = 10, KeyUp = 11, FlagsChanged = 12,
		ScrollWheel = 22, Magnify = 30
	}

	[Flags]
	public enum NSEventModifierMask : ulong {
		AlphaShiftKeyMask = 1 << 16, ShiftKeyMask = 1 << 17, ControlKeyMask = 1 << 18, AlternateKeyMask = 1 << 19,
		CommandKeyMask = 1 << 20, NumericPadKeyMask = 1 << 21, HelpKeyMask = 1 << 22, FunctionKeyMask = 1 << 23,
		DeviceIndependentModifierFlagsMask = 0xffff0000
	}

	[Flags]
	public enum NSTrackingAreaOptions : ulong {
		MouseEnteredAndExited = 1, MouseMoved = 2, CursorUpdate = 4, ActiveWhenFirstResponder = 0x10, ActiveInKeyWindow = 0x20,
		ActiveInActiveApp = 0x40, ActiveAlways = 0x80, AssumeInside = 0x100, InVisibleRect = 0x200, EnabledDuringMouseDrag = 0x400
	}

	public partial class NSEvent
	{
		public NSEventType Type { get; private set; }
		public CGPoint LocationInWindow { get; private set; }
		public NSEventModifierMask ModifierFlags { get; private set; }
		public ushort KeyCode { get; private set; }
		public nfloat ScrollingDeltaY { get; private set; }
		public NSTrackingArea TrackingArea { get; private set; }
		public IntPtr UserData => Runtime.HandleOf (TrackingArea?.UserInfo);

		/// <summary>
		/// Only the type, location and flags are kept; the time, window number, context, click
		/// count and pressure are dropped, where AppKit keeps them on the event.
		/// </summary>
		public static NSEvent MouseEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint cCount, float pressure)
			=> new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags };
	}

	public partial class NSTrackingArea
	{
		/// <summary>
		/// Rect, options and owner are dropped here; AppKit keeps them on the tracking area.
		/// </summary>
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo) { UserInfo = userInfo; }

		public NSDictionary UserInfo { get; }
	}

	public partial class NSCursor
	{
		static readonly Stack<NSCursor> stack = new Stack<NSCursor> ();
		static NSCursor arrow;

		public NSCursor () { }
		public NSCursor (NSImage newImage, CGPoint aPoint) { }

		public static NSCursor CurrentCursor { get; private set; }

		public static NSCursor ArrowCursor => arrow ??= new NSCursor ();
		public static NSCursor OpenHandCursor { get; } = new NSCursor ();
		public static NSCursor ClosedHandCursor { get; } = new NSCursor ();
		public static NSCursor PointingHandCursor { get; } = new NSCursor ();
		public static NSCursor ResizeUpDownCursor { get; } = new NSCursor ();
		public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor ();

		/// <summary>
		/// Set only records the cursor in CurrentCursor; AppKit also puts it on screen.
		/// </summary>
		public void Set () => CurrentCursor = this;

		public void Push ()
		{
			stack.Push (CurrentCursor ?? ArrowCursor);
			Set ();
		}

		public void Pop () => CurrentCursor = stack.Count > 0 ? stack.Pop () : ArrowCursor;
	}
}
