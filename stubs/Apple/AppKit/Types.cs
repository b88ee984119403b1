// Stand-in for Apple's AppKit: the class list; members are added in partial declarations.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSResponder : NSObject
	{
		public NSResponder () { }
		public NSResponder (IntPtr handle) : base (handle) { }
		/// <summary>
		/// The coder is ignored and nothing is decoded, unlike AppKit's initWithCoder:, which
		/// restores the responder's archived state.
		/// </summary>
		public NSResponder (NSCoder coder) { }
	}
	public partial class NSView : NSResponder { }
	public partial class NSControl : NSView { }
	public partial class NSButton : NSControl { }
	public partial class NSTextField : NSControl { }
	public partial class NSComboBox : NSTextField { }
	public partial class NSImageView : NSControl { }
	public partial class NSSlider : NSControl { }
	public partial class NSStepper : NSControl { }
	public partial class NSPopUpButton : NSButton { }
	public partial class NSBox : NSView { }
	public partial class NSScrollView : NSView { }
	public partial class NSClipView : NSView { }
	public partial class NSCollectionView : NSView { }
	public partial class NSTableView : NSControl { }
	public partial class NSOutlineView : NSTableView { }
	public partial class NSProgressIndicator : NSView { }
	public partial class NSText : NSView { }
	public partial class NSTextView : NSText { }
	public partial class NSCell : NSObject { }
	public partial class NSActionCell : NSCell { }
	public partial class NSButtonCell : NSActionCell { }
	public partial class NSSliderCell : NSActionCell { }
	public partial class NSMenuItemCell : NSButtonCell { }
	public partial class NSPopUpButtonCell : NSMenuItemCell { }
	public partial class NSTableColumn : NSObject { }
	public partial class NSMenu : NSObject { }
	public partial class NSMenuItem : NSObject { }
	public partial class NSToolbar : NSObject { }
	public partial class NSToolbarItem : NSObject { }
	public partial class NSLayoutConstraint : NSObject { }
	public partial class NSController : NSObject { }
	public partial class NSObjectController : NSController { }
	public partial class NSArrayController : NSObjectController { }
	public partial class NSTrackingArea : NSObject { }
	public partial class NSOutlineViewDelegate : NSObject { }
	public partial class NSOutlineViewDataSource : NSObject { }

	public partial class NSWindow : NSResponder { }
	public partial class NSPanel : NSWindow { }
	public partial class NSSavePanel : NSPanel { }
	public partial class NSOpenPanel : NSSavePanel { }
	public partial class NSWindowController : NSResponder { }
	public partial class NSViewController : NSResponder { }
	public partial class NSApplication : NSResponder { }
	public partial class NSApplicationDelegate : NSObject { }
	public partial class NSAlert : NSObject { }
	public partial class NSWorkspace : NSObject { }
	public partial class NSImage : NSObject { }
	public partial class NSImageRep : NSObject { }
	public partial class NSBitmapImageRep : NSImageRep { }
	public partial class NSColor : NSObject { }
	public partial class NSColorSpace : NSObject { }
	public partial class NSCursor : NSObject { }
	public partial class NSEvent : NSObject { }
	public partial class NSBezierPath : NSObject { }
	public partial class NSGraphicsContext : NSObject { }
	public partial class NSFont : NSObject { }
	public partial class NSGradient : NSObject { }
	public partial class NSAppearance : NSObject { }
	public partial class NSParagraphStyle : NSObject { }
	public partial class NSMutableParagraphStyle : NSParagraphStyle { }
}

namespace CoreAnimation
{
	public partial class CALayer : NSObject { }
	public partial class CAGradientLayer : CALayer { }
}
