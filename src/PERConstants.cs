/*
 * Provides one shared object holding app-wide layout sizes, colors, a font name and a link URL,
 * plus helpers that build attributed strings for button titles and for a link. All values are
 * public mutable fields on the single instance from sharedObject, so a change to any field is seen
 * by every later reader. Each helper calls the many-argument NSAttributedString constructor with
 * most slots left null or zero, which leaves those attributes unset. It then wraps the result in a
 * new NSMutableAttributedString so callers can edit it further.
 */
namespace PhotoEraser.Mac
{
    using System;
    using AppKit;
    using CoreGraphics;
    using Foundation;

    public class PERConstants
    {
        /// <summary>
        /// Layout sizes in points. They are floats so callers can use them directly in frame math.
        /// </summary>
        public float SliderImageFrameWidth = 566.0f;
        public float SliderImageFrameHeight = 299.0f;
        public float RIGHT_PANEL_WIDTH = 400.0f;
        public float HIDE_SHOW_BUTTON_WIDTH = 20.0f;
        public float BOTTOM_PANEL_HEIGHT = 230.0f;
        public float BOTTOM_BAR_HEIGHT = 40.0f;
        public float BOTTOM_BAR_CONTENT_VIEW_WIDTH = 350.0f;
        public int RIGHT_PANEL_SUBVIEW_FONT_SIZE = 13;

        /// <summary>
        /// The CGColor entries suit layer properties and the NSColor entries suit AppKit controls.
        /// Both take red, green, blue and alpha, each from 0 to 1, so the entries with three equal
        /// components are grays.
        /// </summary>
        public CGColor BACKGROUND_COLOR = new CGColor(0.3254902f, 0.3254902f, 0.3254902f, 1.0f);
        public CGColor HOME_SCREEN_BACKGROUND_COLOR = new CGColor(0.15686275f, 0.15686275f, 0.15686275f, 1.0f);
        public CGColor HOME_SCREEN_TEXT_COLOR = new CGColor(0.45490196f, 0.45490196f, 0.45490196f, 1.0f);
        public CGColor HOME_SCREEN_TEXT_SELECTION_COLOR = new CGColor(1.0f, 1.0f, 1.0f, 1.0f);
        public NSColor SCROLLER_PROGRESS_BACKGROUND_COLOR = NSColor.FromRgba(0.9372549f, 0.9372549f, 0.9372549f, 1.0f);
        public NSColor HOME_SCREEN_RECENT_ITEM_BACKGROUND_COLOR = NSColor.FromRgba(0.29803923f, 0.29803923f, 0.29803923f, 1.0f);
        public NSColor HOME_SCREEN_RECENT_ITEM_BORDER_COLOR = NSColor.FromRgba(0.10980392f, 0.10980392f, 0.10980392f, 1.0f);
        public NSColor CONTROL_TINT_COLOR = NSColor.FromRgba(0.64705884f, 0.64705884f, 0.64705884f, 1.0f);

        /// <summary>
        /// Has the same components as HOME_SCREEN_BACKGROUND_COLOR but is a separate object.
        /// Changing one field does not change the other.
        /// </summary>
        public CGColor DARK_BACKGROUND_COLOR = new CGColor(0.15686275f, 0.15686275f, 0.15686275f, 1.0f);
        public CGColor SELECTION_BLUE_COLOR = new CGColor(0.05882353f, 0.43529412f, 0.7372549f, 1.0f);

        /// <summary>
        /// A prebuilt NSUrl that can be passed as the url argument of getAttrStringLink.
        /// </summary>
        public NSUrl TELRANIX_URL = new NSUrl("http://www.solnevo.example");
        public CGColor ABOUT_WINDOW_BOTTOM_VIEW_COLOR = new CGColor(0.9254902f, 0.9254902f, 0.9254902f, 1.0f);
        public int RECENT_FILES_THRESHOLD_COUNT = 8;

        public string FONT_FOR_BUTTONS = "Helvetica Neue";

        private static PERConstants singleInstance = null;

        /// <summary>
        /// The first call creates the instance. Every later call returns that same object.
        /// </summary>
        public static PERConstants sharedObject()
        {
            if (PERConstants.singleInstance == null)
            {
                PERConstants.singleInstance = new PERConstants();
            }

            return PERConstants.singleInstance;
        }

        public NSMutableAttributedString getAttrStringButtonTitleWhite(string title)
        {
            // Fixed styling: Helvetica Neue Light at 15 points, white text, clear background and a
            // centered paragraph style.
            NSAttributedString ret = new NSAttributedString(title, NSFont.FromFontName("Helvetica Neue Light", 15), NSColor.White, NSColor.Clear, null, null, null, 0, 0, new NSMutableParagraphStyle() { Alignment = NSTextAlignment.Center }, 0, null, null, false, null, NSLigatureType.Default, 0, 0, 0, 0, null, null, 0, null, null, false, 0, null, NSSpellingState.None);
            return new NSMutableAttributedString(ret);
        }

        public NSMutableAttributedString getAttrStringButtonTitleWhite(string title, nfloat fontSize, NSColor foregroundColor, NSTextAlignment titleAlignment)
        {
            // Same as the overload above, except that the caller chooses the size, text color and
            // alignment. The font is still Helvetica Neue Light.
            NSAttributedString ret = new NSAttributedString(title, NSFont.FromFontName("Helvetica Neue Light", fontSize), foregroundColor, NSColor.Clear, null, null, null, 0, 0, new NSMutableParagraphStyle() { Alignment = titleAlignment }, 0, null, null, false, null, NSLigatureType.Default, 0, 0, 0, 0, null, null, 0, null, null, false, 0, null, NSSpellingState.None);
            return new NSMutableAttributedString(ret);
        }

        public NSMutableAttributedString getAttrStringButtonTitleWhite(string title, nfloat fontSize, NSColor foregroundColor, NSTextAlignment titleAlignment, string fontName)
        {
            // The caller also names the font. fontName is passed unchanged to NSFont.FromFontName.
            NSAttributedString ret = new NSAttributedString(title, NSFont.FromFontName(fontName, fontSize), foregroundColor, NSColor.Clear, null, null, null, 0, 0, new NSMutableParagraphStyle() { Alignment = titleAlignment }, 0, null, null, false, null, NSLigatureType.Default, 0, 0, 0, 0, null, null, 0, null, null, false, 0, null, NSSpellingState.None);
            return new NSMutableAttributedString(ret);
        }

        public NSMutableAttributedString getAttrStringLink(string title, NSUrl url)
        {
            // Passing url in the link slot makes the text a clickable link. It is drawn in blue
            // with a single underline and shows the pointing-hand cursor. No paragraph style is
            // passed, so the default alignment applies.
            NSAttributedString ret = new NSAttributedString(title, NSFont.FromFontName("Helvetica Neue Light", 19),
                                                                                    NSColor.Blue, NSColor.Clear, null, null, null, NSUnderlineStyle.Single, 0,
                                                                                    null, 0, null, url, false, null, NSLigatureType.Default, 0, 0, 0, 0,
                                                                                    NSCursor.PointingHandCursor, null, 0, null, null, false, 0, null, 0);
            return new NSMutableAttributedString(ret);
        }
    }
}
