// Stand-in for Apple's AppKit text: NSFont, paragraph styles, the AppKit attribute constructor of
// NSAttributedString, and NSText/NSTextView as a plain string with a selection (the field editor).
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public enum NSTextAlignment : ulong { Left = 0, Right = 1, Center = 2, Justified = 3, Natural = 4 }
	public enum NSLigatureType : long { None, Default, All }
	public enum NSSpellingState : long { None = 0, Spelling = 1, Grammar = 2 }
	public enum NSTextLayoutOrientation : long { Horizontal, Vertical }
	[Flags]
	public enum NSUnderlineStyle : long { None = 0, Single = 1, Thick = 2, Double = 9 }

	public partial class NSFont
	{
		/// <summary>
		/// Any name yields a new font object here, unlike AppKit, which returns null for a font
		/// name it cannot find.
		/// </summary>
		public static NSFont FromFontName (string fontName, nfloat fontSize) => new NSFont ();
	}

	public partial class NSParagraphStyle
	{
		public virtual NSTextAlignment Alignment { get; set; } = NSTextAlignment.Natural;
	}

	public partial class NSText
	{
		/// <summary>
		/// Copy, Cut and Paste share this process-local string instead of the system pasteboard
		/// that AppKit's NSText uses.
		/// </summary>
		static string pasteboard = "";

		public virtual string Value { get; set; } = "";
		public virtual NSRange SelectedRange { get; set; }
		public virtual bool Editable { get; set; } = true;
		internal Action<string> TextChanged;

		string Selected => Value.Substring ((int)SelectedRange.Location, (int)SelectedRange.Length);

		public virtual void SelectAll (NSObject sender) => SelectedRange = new NSRange (0, Value.Length);

		public virtual void InsertText (NSObject insertString)
		{
			if (!Editable)
				return;
			var text = insertString.ToString ();
			var r = SelectedRange;
			Value = Value.Remove ((int)r.Location, (int)r.Length).Insert ((int)r.Location, text);
			SelectedRange = new NSRange (r.Location + text.Length, 0);
			TextChanged?.Invoke (Value);
		}

		public virtual void Copy (NSObject sender)
		{
			if (SelectedRange.Length > 0)
				pasteboard = Selected;
		}

		public virtual void Cut (NSObject sender)
		{
			Copy (sender);
			InsertText (new NSString (""));
		}

		public virtual void Paste (NSObject sender) => InsertText (new NSString (pasteboard));
	}
}

namespace Foundation
{
	// The AppKit attribute constructor of NSAttributedString (Xamarin.Mac declares it in AppKit).
	public partial class NSAttributedString
	{
		/// <summary>
		/// Only eight of these arguments reach the attributes and the rest are ignored, unlike
		/// Xamarin.Mac, which stores each one that is not left at its default.
		/// </summary>
		public NSAttributedString (string str, AppKit.NSFont font = null, AppKit.NSColor foregroundColor = null, AppKit.NSColor backgroundColor = null,
			AppKit.NSColor strokeColor = null, AppKit.NSColor underlineColor = null, AppKit.NSColor strikethroughColor = null,
			AppKit.NSUnderlineStyle underlineStyle = AppKit.NSUnderlineStyle.None, AppKit.NSUnderlineStyle strikethroughStyle = AppKit.NSUnderlineStyle.None,
			AppKit.NSParagraphStyle paragraphStyle = null, float strokeWidth = 0, NSObject shadow = null, NSUrl link = null, bool superscript = false,
			NSObject attachment = null, AppKit.NSLigatureType ligature = AppKit.NSLigatureType.Default, float baselineOffset = 0, float kerningAdjustment = 0,
			float obliqueness = 0, float expansion = 0, AppKit.NSCursor cursor = null, string toolTip = null, int characterShape = 0, NSObject glyphInfo = null,
			NSArray writingDirection = null, bool markedClauseSegment = false, AppKit.NSTextLayoutOrientation verticalGlyphForm = AppKit.NSTextLayoutOrientation.Horizontal,
			NSObject textAlternatives = null, AppKit.NSSpellingState spellingState = AppKit.NSSpellingState.None)
			: this (str, Attributes (font, foregroundColor, backgroundColor, underlineStyle, paragraphStyle, link, cursor, toolTip))
		{
		}

		static NSDictionary Attributes (AppKit.NSFont font, AppKit.NSColor foregroundColor, AppKit.NSColor backgroundColor, AppKit.NSUnderlineStyle underlineStyle,
			AppKit.NSParagraphStyle paragraphStyle, NSUrl link, AppKit.NSCursor cursor, string toolTip)
		{
			var d = new NSMutableDictionary ();
			void Put (string key, NSObject value) { if (value != null) d.Add (new NSString (key), value); }
			Put ("NSFont", font);
			Put ("NSColor", foregroundColor);
			Put ("NSBackgroundColor", backgroundColor);
			Put ("NSUnderline", underlineStyle == AppKit.NSUnderlineStyle.None ? null : new NSNumber ((long)underlineStyle));
			Put ("NSParagraphStyle", paragraphStyle);
			Put ("NSLink", link);
			Put ("NSCursor", cursor);
			Put ("NSToolTip", toolTip == null ? null : new NSString (toolTip));
			return d;
		}
	}
}
