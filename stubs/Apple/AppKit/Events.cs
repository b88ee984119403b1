// Stand-in for Apple's AppKit NSEvent, NSTrackingArea and NSCursor: plain objects; NSEvent has the
// factories a caller uses to hand a mouse, key, scroll or enter/exit event to a view.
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
		public double Timestamp { get; private set; }
		public nint WindowNumber { get; private set; }
		public nint ClickCount { get; private set; }
		public float Pressure { get; private set; }
		public string Characters { get; private set; }
		public string CharactersIgnoringModifiers { get; private set; }
		public bool IsARepeat { get; private set; }
		public ushort KeyCode { get; private set; }
		public nfloat DeltaX { get; private set; }
		public nfloat DeltaY { get; private set; }
		public nfloat ScrollingDeltaY => DeltaY;
		public nfloat Magnification { get; private set; }
		public NSTrackingArea TrackingArea { get; private set; }
		public IntPtr UserData => Runtime.HandleOf (TrackingArea?.UserInfo);

		public static NSEvent MouseEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, nint eNum, nint cCount, float pressure)
			=> new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, Timestamp = time, WindowNumber = wNum, ClickCount = cCount, Pressure = pressure };

		public static NSEvent KeyEvent (NSEventType type, CGPoint location, NSEventModifierMask flags, double time, nint wNum, NSGraphicsContext context, string characters, string charactersIgnoringModifiers, bool isARepeat, ushort code)
			=> new NSEvent { Type = type, LocationInWindow = location, ModifierFlags = flags, Timestamp = time, WindowNumber = wNum, Characters = characters, CharactersIgnoringModifiers = charactersIgnoringModifiers, IsARepeat = isARepeat, KeyCode = code };

		// Stand-in only: an enter/exit/moved event coming from a tracking area (Apple builds these itself).
		public static NSEvent EnterExitEvent (NSEventType type, CGPoint location, NSTrackingArea trackingArea)
			=> new NSEvent { Type = type, LocationInWindow = location, TrackingArea = trackingArea };

		// Stand-in only: a scroll-wheel or magnify gesture event.
		public static NSEvent GestureEvent (NSEventType type, CGPoint location, nfloat deltaX, nfloat deltaY, nfloat magnification)
			=> new NSEvent { Type = type, LocationInWindow = location, DeltaX = deltaX, DeltaY = deltaY, Magnification = magnification };
	}

	public partial class NSTrackingArea
	{
		public NSTrackingArea (CGRect rect, NSTrackingAreaOptions options, NSObject owner, NSDictionary userInfo)
		{
			Rect = rect;
			Options = options;
			Owner = owner;
			UserInfo = userInfo;
		}

		public CGRect Rect { get; }
		public NSTrackingAreaOptions Options { get; }
		public NSObject Owner { get; }
		public NSDictionary UserInfo { get; }
	}

	public partial class NSCursor
	{
		static readonly Stack<NSCursor> stack = new Stack<NSCursor> ();
		static NSCursor arrow;

		public NSCursor () { }
		public NSCursor (NSImage newImage, CGPoint aPoint) { Image = newImage; HotSpot = aPoint; }

		public NSImage Image { get; }
		public CGPoint HotSpot { get; }
		public static NSCursor CurrentCursor { get; private set; }

		public static NSCursor ArrowCursor => arrow ??= new NSCursor ();
		public static NSCursor OpenHandCursor { get; } = new NSCursor ();
		public static NSCursor ClosedHandCursor { get; } = new NSCursor ();
		public static NSCursor PointingHandCursor { get; } = new NSCursor ();
		public static NSCursor ResizeUpDownCursor { get; } = new NSCursor ();
		public static NSCursor ResizeLeftRightCursor { get; } = new NSCursor ();

		public void Set () => CurrentCursor = this;

		public void Push ()
		{
			stack.Push (CurrentCursor ?? ArrowCursor);
			Set ();
		}

		public void Pop () => CurrentCursor = stack.Count > 0 ? stack.Pop () : ArrowCursor;
	}
}
