/*
 * Supplies the app's icons, panel backgrounds and cursors from one shared object: callers get it
 * through SharedInstance and then read one property per picture. Most properties pass a relative
 * PNG path to the NSImage constructor on every read, so nothing is cached and two reads return two
 * separate objects. Most icons come as a trio of plain, selected and disabled files. One property
 * draws its image in code instead of loading a file, the cursor properties wrap a loaded image in
 * an NSCursor, and three properties return null.
 */
using CoreGraphics;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Holds no instance fields, so every instance behaves the same; the singleton only gives
	/// callers a single access point.
	/// </summary>
	public class ImageResource
	{
		//Static members


		//Singleton
		private static ImageResource _sharedObj;

		/// <summary>
		/// Creates the instance lazily: the first call builds it and stores it in _sharedObj, and
		/// every later call returns that stored object.
		/// </summary>
		public static ImageResource SharedInstance()
		{
			// The null test is a plain check-then-assign with no lock around it.
			if (_sharedObj == null) {
				_sharedObj = new ImageResource ();
			}

			return _sharedObj;
		}


		//Instance members
		// common icons
		public NSImage MENU 
		{
			// Each getter builds a new NSImage from the path string each time it runs. A caller
			// that needs the same image object later, for example to compare it by reference, must
			// keep the one it got rather than read the property again.
			get{ 
				NSImage image = new NSImage ("images/menu.png");
				return image;
			}
		}

		public NSImage MENU_SELECTED 
		{
			get{ 
				NSImage image = new NSImage ("images/menu_selected.png");
				return image;
			}
		}

		public NSImage MENU_DISABLED 
		{
			get{ 
				NSImage image = new NSImage ("images/menu_disabled.png");
				return image;
			}
		}


		/// <summary>
		/// Follows the same three-file pattern as the menu icons above: a base file plus _selected
		/// and _disabled variants in the images folder.
		/// </summary>
		public NSImage HOME 
		{
			get{ 
				NSImage image = new NSImage ("images/home.png");
				return image;
			}
		}

		public NSImage HOME_SELECTED 
		{
			get{ 
				NSImage image = new NSImage ("images/home_selected.png");
				return image;
			}
		}

		public NSImage HOME_DISABLED 
		{
			get{ 
				NSImage image = new NSImage ("images/home_disabled.png");
				return image;
			}
		}



		// ############################### Menu Icons ###################################
		public NSImage OPEN_MENU_ICON
		{
			// The property name and the file name differ here: the open icon's trio is open.png,
			// open_selected.png and open_disabled.png.
			get{ 
				NSImage image = new NSImage ("images/open.png");
				return image;
			}
		}

		public NSImage OPEN_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/open_selected.png");
				return image;
			}
		}

		public NSImage OPEN_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/open_disabled.png");
				return image;
			}
		}

		public NSImage SAVE_MENU_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/save.png");
				return image;
			}
		}

		public NSImage SAVE_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/save_selected.png");
				return image;
			}
		}

		public NSImage SAVE_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/save_disabled.png");
				return image;
			}
		}

		public NSImage EXIT_MENU_ICON
		{
			get{ 
				// The exit icons load the power image files rather than files named after exit.
				NSImage image = new NSImage ("images/power.png");
				return image;
			}
		}

		public NSImage EXIT_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/power_selected.png");
				return image;
			}
		}

		public NSImage EXIT_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/power_disabled.png");
				return image;
			}
		}

		public NSImage OPTIONS_MENU_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/settings.png");
				return image;
			}
		}

		public NSImage OPTIONS_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/settings_selected.png");
				return image;
			}
		}

		public NSImage OPTIONS_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/settings_disabled.png");
				return image;
			}
		}

		/// <summary>
		/// A fourth, white variant exists only for some icons, such as this one, the homepage,
		/// check for updates and about icons; the others have just the three states.
		/// </summary>
		public NSImage OPTIONS_MENU_ICON_WHITE
		{
			get{ 
				NSImage image = new NSImage ("images/settings_white.png");
				return image;
			}
		}

		public NSImage PRINT_MENU_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/print.png");
				return image;
			}
		}

		public NSImage PRINT_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/print_selected.png");
				return image;
			}
		}

		public NSImage PRINT_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/print_disabled.png");
				return image;
			}
		}

		// ############################### Menu Icons ###################################

		// ############################### Custom Controls ###################################
		public NSImage SCROLLER_KNOB
		{
			// A single image with no selected or disabled variant, unlike the menu icons.
			get{ 
				NSImage image = new NSImage ("images/scroller_knob.png");
				return image;
			}
		}
		// ############################### Custom Controls ###################################

		public NSImage STEPPER_ARROW_UP
		{
			// The up and down stepper arrows are separate files, each without state variants.
			get{ 
				NSImage image = new NSImage ("images/stepper_arrow_up.png");
				return image;
			}
		}

		public NSImage STEPPER_ARROW_DOWN
		{
			get{ 
				NSImage image = new NSImage ("images/stepper_arrow_down.png");
				return image;
			}
		}


		//Screen-2
		public NSImage ERASE_MENU_ICON
		{
			// Screen-2 icons use the same trio naming as the menu icons.
			get{ 
				NSImage image = new NSImage ("images/erase.png");
				return image;
			}
		}

		public NSImage ERASE_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/erase_selected.png");
				return image;
			}
		}

		public NSImage ERASE_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/erase_disabled.png");
				return image;
			}
		}

		//Screen-3
		public NSImage SHARE_MENU_ICON
		{
			// Screen-3 share icons load share.png and its _selected and _disabled variants.
			get{ 
				NSImage image = new NSImage ("images/share.png");
				return image;
			}
		}

		public NSImage SHARE_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/share_selected.png");
				return image;
			}
		}

		public NSImage SHARE_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/share_disabled.png");
				return image;
			}
		}



		//screen-2 top icons
		public NSImage UNDO_MENU_ICON
		{
			// Undo and redo icons each have a full trio of state images.
			get{ 
				NSImage image = new NSImage ("images/undo.png");
				return image;
			}
		}

		public NSImage UNDO_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/undo_selected.png");
				return image;
			}
		}

		public NSImage UNDO_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/undo_disabled.png");
				return image;
			}
		}

		public NSImage REDO_MENU_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/redo.png");
				return image;
			}
		}

		public NSImage REDO_MENU_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/redo_selected.png");
				return image;
			}
		}

		public NSImage REDO_MENU_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/redo_disabled.png");
				return image;
			}
		}

		public NSImage ACTUAL_SIZE_ICON
		{
			get{ 
				// Actual-size icons load the fit_to_actual_size files, so the property name and
				// file name do not match word for word.
				NSImage image = new NSImage ("images/fit_to_actual_size.png");
				return image;
			}
		}

		public NSImage ACTUAL_SIZE_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/fit_to_actual_size_selected.png");
				return image;
			}
		}

		public NSImage ACTUAL_SIZE_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/fit_to_actual_size_disabled.png");
				return image;
			}
		}

		public NSImage FIT_SIZE_ICON
		{
			get{ 
				// Fit-size icons load the fit_to_screen files.
				NSImage image = new NSImage ("images/fit_to_screen.png");
				return image;
			}
		}

		public NSImage FIT_SIZE_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/fit_to_screen_selected.png");
				return image;
			}
		}

		public NSImage FIT_SIZE_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/fit_to_screen_disabled.png");
				return image;
			}
		}

		public NSImage ZOOM_IN_ICON
		{
			get{ 
				// The plain zoom-in file is zoom_in.png, while its selected and disabled variants
				// are named zoomin_selected.png and zoomin_disabled.png without that underscore; a
				// renamed asset must keep both spellings in step with this code.
				NSImage image = new NSImage ("images/zoom_in.png");
				return image;
			}
		}

		public NSImage ZOOM_IN_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/zoomin_selected.png");
				return image;
			}
		}

		public NSImage ZOOM_IN_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/zoomin_disabled.png");
				return image;
			}
		}

		public NSImage ZOOM_OUT_ICON
		{
			get{ 
				// Same naming split as zoom-in: zoom_out.png for the plain state, zoomout_ for the
				// other two.
				NSImage image = new NSImage ("images/zoom_out.png");
				return image;
			}
		}

		public NSImage ZOOM_OUT_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/zoomout_selected.png");
				return image;
			}
		}

		public NSImage ZOOM_OUT_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/zoomout_disabled.png");
				return image;
			}
		}

		public NSImage HELP_ICON
		{
			get{ 
				// All three help properties load help.png, so the selected and disabled help icons
				// are identical to the plain one.
				NSImage image = new NSImage ("images/help.png");
				return image;
			}
		}

		public NSImage HELP_ICON_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/help.png");
				return image;
			}
		}

		public NSImage HELP_ICON_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/help.png");
				return image;
			}
		}


		//screen-3
		public NSImage SHARE_WITH_INSTACARD
		{
			get{ 
				// A single share image with no state variants.
				NSImage image = new NSImage ("images/share_instacard.png");
				return image;
			}
		}

		public NSImage HOMEPAGE
		{
			get{ 
				// Homepage icons load the home_page files, which are separate from the home.png
				// trio used by HOME.
				NSImage image = new NSImage ("images/home_page.png");
				return image;
			}
		}

		public NSImage HOMEPAGE_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/home_page_selected.png");
				return image;
			}
		}

		public NSImage HOMEPAGE_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/home_page_disabled.png");
				return image;
			}
		}

		public NSImage HOMEPAGE_WHITE
		{
			get{ 
				NSImage image = new NSImage ("images/home_page_white.png");
				return image;
			}
		}

		public NSImage VEDIO_TUTORIAL
		{
			get{ 
				// The property names spell VEDIO while the files are named video_tutorial, so a
				// search by file name will not find these properties.
				NSImage image = new NSImage ("images/video_tutorial.png");
				return image;
			}
		}

		public NSImage VEDIO_TUTORIAL_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/video_tutorial_selected.png");
				return image;
			}
		}

		public NSImage VEDIO_TUTORIAL_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/video_tutorial_disabled.png");
				return image;
			}
		}

		public NSImage TECHNICAL_SUPPORT
		{
			get{ 
				// Technical support icons load the tech_support trio.
				NSImage image = new NSImage ("images/tech_support.png");
				return image;
			}
		}

		public NSImage TECHNICAL_SUPPORT_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/tech_support_selected.png");
				return image;
			}
		}

		public NSImage TECHNICAL_SUPPORT_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/tech_support_disabled.png");
				return image;
			}
		}

		public NSImage CHECK_FOR_UPDATES
		{
			get{ 
				// Check-for-updates icons load the check_updates files, including a white variant
				// further down.
				NSImage image = new NSImage ("images/check_updates.png");
				return image;
			}
		}

		public NSImage CHECK_FOR_UPDATES_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/check_updates_selected.png");
				return image;
			}
		}

		public NSImage CHECK_FOR_UPDATES_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/check_updates_disabled.png");
				return image;
			}
		}


		public NSImage CHECK_FOR_UPDATES_WHITE
		{
			get{ 
				// The white variant sits outside the usual trio and is loaded from
				// check_updates_white.png.
				NSImage image = new NSImage ("images/check_updates_white.png");
				return image;
			}
		}

		public NSImage ABOUT
		{
			get{ 
				// About icons have the plain, selected, disabled and white variants.
				NSImage image = new NSImage ("images/about.png");
				return image;
			}
		}

		public NSImage ABOUT_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/about_selected.png");
				return image;
			}
		}

		public NSImage ABOUT_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/about_disabled.png");
				return image;
			}
		}


		public NSImage ABOUT_WHITE
		{
			get{ 
				NSImage image = new NSImage ("images/about_white.png");
				return image;
			}
		}

		public NSImage SHARE_FACEBOOK
		{
			get{ 
				// The share and import service icons that follow all load an _icon file with
				// _selected and _disabled variants.
				NSImage image = new NSImage ("images/facebook_icon.png");
				return image;
			}
		}

		public NSImage SHARE_FACEBOOK_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/facebook_icon_selected.png");
				return image;
			}
		}

		public NSImage SHARE_FACEBOOK_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/facebook_icon_disabled.png");
				return image;
			}
		}

		public NSImage SHARE_TWITTER
		{
			get{ 
				NSImage image = new NSImage ("images/twitter_icon.png");
				return image;
			}
		}

		public NSImage SHARE_TWITTER_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/twitter_icon_selected.png");
				return image;
			}
		}

		public NSImage SHARE_TWITTER_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/twitter_icon_disabled.png");
				return image;
			}
		}

		public NSImage IMPORT_FLICKER
		{
			get{ 
				NSImage image = new NSImage ("images/flicker_icon.png");
				return image;
			}
		}

		public NSImage IMPORT_FLICKER_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/flicker_icon_selected.png");
				return image;
			}
		}

		public NSImage IMPORT_FLICKER_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/flicker_icon_disabled.png");
				return image;
			}
		}

		public NSImage IMPORT_GOOGLE_PHOTOS
		{
			get{ 
				// These file names start with upper-case letters, unlike the rest of the folder;
				// the path must match the file's case exactly wherever the file system is
				// case-sensitive.
				NSImage image = new NSImage ("images/Google_Photos_icon.png");
				return image;
			}
		}

		public NSImage IMPORT_GOOGLE_PHOTOS_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/Google_Photos_icon_selected.png");
				return image;
			}
		}

		public NSImage IMPORT_GOOGLE_PHOTOS_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/Google_Photos_icon_disabled.png");
				return image;
			}
		}

		public NSImage UPGRADE
		{
			get{ 
				// UPGRADE, PURCHASE and REGISTER_PRODUCT always return null, so any caller that
				// assigns them to a control or draws them must allow for a null image.
				return null;
			}
		}

		public NSImage PURCHASE
		{
			get{ 
				return null;
			}
		}

		public NSImage REGISTER_PRODUCT
		{
			get{ 
				return null;
			}
		}

		public NSImage HIDE_RIGHT_PANEL_ARROW
		{
			get{ 
				// The hide and show arrow files for the right panel; the RIGHT_PANEL_SHOW and
				// RIGHT_PANEL_HIDE properties below load a different pair of files.
				NSImage image = new NSImage ("images/hide_right_panel.png");
				return image;
			}
		}

		public NSImage SHOW_RIGHT_PANEL_ARROW
		{
			get{ 
				NSImage image = new NSImage ("images/show_right_panel.png");
				return image;
			}
		}

		public NSImage RIGHT_PANEL_SHOW
		{
			get{ 
				NSImage image = new NSImage ("images/right_panel_show.png");
				return image;
			}
		}

		public NSImage RIGHT_PANEL_HIDE
		{
			get{ 
				NSImage image = new NSImage ("images/right_panel_hide.png");
				return image;
			}
		}

		public NSImage BOTTOM_PANEL_SHOW
		{
			get{ 
				// The bottom-panel show and hide pair here is separate from HIDE_BOTTOM_PANEL and
				// SHOW_BOTTOM_PANEL further down, which load other files.
				NSImage image = new NSImage ("images/bottom_panel_show.png");
				return image;
			}
		}

		public NSImage BOTTOM_PANEL_HIDE
		{
			get{ 
				NSImage image = new NSImage ("images/bottom_panel_hide.png");
				return image;
			}
		}

		public NSImage CROP_BG
		{
			get{ 
				// This path has no images folder prefix, unlike most entries, so the file is
				// looked up under a different relative location; the same holds for the other
				// pane, cutter, paint, disclosure and cursor files.
				NSImage image = new NSImage ("pane_crop.png");
				return image;
			}
		}

		public NSImage SELECT_ERASE_BG
		{
			get{ 
				NSImage image = new NSImage ("pane_select.png");
				return image;
			}
		}

		public NSImage LASSO_RECTANGLE_ICON
		{
			get{ 
				// The three lasso icons each load one image with no state variants.
				NSImage image = new NSImage ("images/lasso_rectangle.png");
				return image;
			}
		}

		public NSImage LASSO_FREE_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/lasso.png");
				return image;
			}
		}

		public NSImage LASSO_POLYGON_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/lasso_polygon.png");
				return image;
			}
		}

		public NSImage CUTTER_ICON
		{
			get{ 
				// Cutter and the two paint icons use bare file names, not the images folder.
				NSImage image = new NSImage ("cutter.png");
				return image;
			}
		}

		public NSImage PAINT_PLUS_ICON
		{
			get{ 
				NSImage image = new NSImage ("paint_plus.png");
				return image;
			}
		}

		public NSImage PAINT_MINUS_ICON
		{
			get{ 
				NSImage image = new NSImage ("paint_minus.png");
				return image;
			}
		}

		public NSImage BRUSH_ICON
		{
			get{ 
				// Brush and fix icons are single images in the images folder.
				NSImage image = new NSImage ("images/brush.png");
				return image;
			}
		}

		public NSImage FIX_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/fix.png");
				return image;
			}
		}

		public NSImage DISCLOSURE_OPEN
		{
			get{ 
				// Disclosure open and close images use bare file names.
				NSImage image = new NSImage ("disclosure_open.png");
				return image;
			}
		}

		public NSImage DISCLOSURE_CLOSE
		{
			get{ 
				NSImage image = new NSImage ("disclosure_close.png");
				return image;
			}
		}

		public NSImage LOCK_ICON
		{
			get{ 
				// A single lock image with no variants.
				NSImage image = new NSImage ("images/lock.png");
				return image;
			}
		}

		public NSImage CLONE_ICON
		{
			get{ 
				NSImage image = new NSImage ("images/clone.png");
				return image;
			}
		}

		public NSImage CLONE_BG
		{
			get{ 
				// The clone-stamp pane background is loaded by bare file name, like the crop and
				// select pane backgrounds.
				NSImage image = new NSImage ("pane_clonestamp.png");
				return image;
			}
		}

		public NSImage ZOOM_SELECT_ICON
		{
			get{ 
				// A single zoom-select image in the images folder.
				NSImage image = new NSImage ("images/zoom_select.png");
				return image;
			}
		}

		public NSImage HIDE_BOTTOM_PANEL
		{
			get{ 
				// HIDE_BOTTOM_PANEL loads hide_bottom_panel.png, while BOTTOM_PANEL_HIDE above
				// loads bottom_panel_hide.png.
				NSImage image = new NSImage ("images/hide_bottom_panel.png");
				return image;
			}
		}

		public NSImage SHOW_BOTTOM_PANEL
		{
			get{ 
				// The file name contains an upper-case M in bottoM; the string must keep that
				// exact case wherever lookups are case-sensitive.
				NSImage image = new NSImage ("images/show_bottoM_panel.png");
				return image;
			}
		}

		public NSImage FAVORITE
		{
			get{ 
				// The favorite property names use the American spelling while the files use
				// favourite, for all three properties.
				NSImage image = new NSImage ("images/favourite.png");
				return image;
			}
		}

		public NSImage ADD_FAVORITE
		{
			get{ 
				NSImage image = new NSImage ("images/add_favourite.png");
				return image;
			}
		}

		public NSImage REMOVE_FAVORITE
		{
			get{ 
				NSImage image = new NSImage ("images/remove_favourite.png");
				return image;
			}
		}

		public NSImage BROWSE
		{
			get{ 
				// Browse, refresh and the arrow icons below each come as a plain, selected and
				// disabled trio.
				NSImage image = new NSImage ("images/browse.png");
				return image;
			}
		}

		public NSImage BROWSE_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/browse_selected.png");
				return image;
			}
		}

		public NSImage BROWSE_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/browse_disabled.png");
				return image;
			}
		}

		public NSImage REFRESH
		{
			get{ 
				NSImage image = new NSImage ("images/refresh.png");
				return image;
			}
		}

		public NSImage REFRESH_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/refresh_selected.png");
				return image;
			}
		}

		public NSImage REFRESH_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/refresh_disabled.png");
				return image;
			}
		}

		public NSImage LEFT_ARROW
		{
			get{ 
				// Left, right and up arrows have trios; no down arrow property exists in this
				// class.
				NSImage image = new NSImage ("images/left_arrow.png");
				return image;
			}
		}

		public NSImage LEFT_ARROW_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/left_arrow_selected.png");
				return image;
			}
		}

		public NSImage LEFT_ARROW_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/left_arrow_disabled.png");
				return image;
			}
		}

		public NSImage RIGHT_ARROW
		{
			get{ 
				NSImage image = new NSImage ("images/right_arrow.png");
				return image;
			}
		}

		public NSImage RIGHT_ARROW_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/right_arrow_selected.png");
				return image;
			}
		}

		public NSImage RIGHT_ARROW_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/right_arrow_disabled.png");
				return image;
			}
		}

		public NSImage UP_ARROW
		{
			get{ 
				NSImage image = new NSImage ("images/up_arrow.png");
				return image;
			}
		}

		public NSImage UP_ARROW_SELECTED
		{
			get{ 
				NSImage image = new NSImage ("images/up_arrow_selected.png");
				return image;
			}
		}

		public NSImage UP_ARROW_DISABLED
		{
			get{ 
				NSImage image = new NSImage ("images/up_arrow_disabled.png");
				return image;
			}
		}

		public NSImage ABOUT_PHOTO_ERASER
		{
			get{ 
				// Loads the about-screen image, separate from the about icon trio above.
				NSImage image = new NSImage ("images/about_photo_eraser.png");
				return image;
			}
		}

		public NSImage SPLASH_SCREEN_IMAGE
		{
			get{ 
				// The splash image is loaded fresh on each read like every other picture here.
				NSImage image = new NSImage ("images/splash.png");
				return image;
			}
		}

		public NSImage HOME_SCREEN_BACKGROUND
		{
			get{ 
				// Bare file name, so it is not looked up in the images folder.
				NSImage image = new NSImage ("home_screen_background.png");
				return image;
			}	
		}

		/// <summary>
		/// The only picture built in code: a transparent strip, RIGHT_PANEL_WIDTH minus 20 wide and
		/// 20 high, with a one-point white line across its vertical middle. With a panel width of
		/// 300 the image is 280 by 20 and the line runs from (0,10) to (280,10).
		/// </summary>
		public NSImage STRAIGHT_LINE_IMAGE
		{
			get{ 
				// The width comes from PERConstants at each read, so a change to RIGHT_PANEL_WIDTH
				// changes the next image built.
				NSImage dest = new NSImage(new CGSize(PERConstants.sharedObject().RIGHT_PANEL_WIDTH - 20, 20));
				// LockFocus makes this image the current drawing target; the stroke below lands in
				// the image only while focus is held.
				dest.LockFocus ();

				NSBezierPath line = new NSBezierPath ();
				// Only Stroke is called on the path, so the stroke colour is what shows; the fill
				// colour has no visible effect on a single line.
				NSColor.White.SetStroke ();
				NSColor.White.SetFill ();
				// A one-point width centred on y=10 covers roughly y 9.5 to 10.5, inside the
				// 20-high image.
				line.LineWidth = 1;
				line.MoveTo(new CGPoint(0,10));
				// The end x equals the image width, so the line spans the full strip from left
				// edge to right edge.
				line.LineTo(new CGPoint(PERConstants.sharedObject().RIGHT_PANEL_WIDTH - 20,10));
				line.Stroke ();

				// UnlockFocus has to run after drawing and before returning, or the image stays as
				// the drawing target for later drawing calls.
				dest.UnlockFocus();

				return dest;
			}
		}

		/// <summary>
		/// Each cursor property builds a new NSCursor from a bare-named PNG with its hot spot at
		/// (16,16) from the image origin; for a 32 by 32 image that is its centre, so the pointer
		/// position matches the middle of the picture.
		/// </summary>
		public NSCursor CURSOR_RESIZE_HR
		{
			get{ 
				// The hot spot is fixed at (16,16) for every cursor here, so any replacement image
				// needs its active point at that spot.
				NSCursor cursor = new NSCursor(new NSImage("cursor_resize_hr.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_RESIZE_VR
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_resize_vr.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_RESIZE_DR
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_resize_dr.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_RESIZE_DL
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_resize_dl.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_MOVE
		{
			get{ 
				// The move cursor loads cursor_resize_move.png, sharing the resize file prefix.
				NSCursor cursor = new NSCursor(new NSImage("cursor_resize_move.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_ROTATE_DL
		{
			get{ 
				// Rotate cursors come in two directions, each with an _inv counterpart loaded from
				// its own file.
				NSCursor cursor = new NSCursor(new NSImage("cursor_rotate_dl.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_ROTATE_DL_INV
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_rotate_dl_inv.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_ROTATE_DR
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_rotate_dr.png"), new CGPoint(16,16));
				return cursor;
			}
		}

		public NSCursor CURSOR_ROTATE_DR_INV
		{
			get{ 
				NSCursor cursor = new NSCursor(new NSImage("cursor_rotate_dr_inv.png"), new CGPoint(16,16));
				return cursor;
			}
		}
	}
}
