/*
 * Runs the app's main editing window, built mostly in code on top of a XIB: a home screen and an
 * editor area are stacked over the content view and swapped by hiding one of them. The editor area
 * holds a right outline panel and a bottom file browser. Each has a toggle button, and each
 * collapses by setting a kept size constraint to 0, whether the toggle is clicked or the bottom
 * bar posts a notification. Open, recent-file and Save paths first run ShouldSaveModifiedImage,
 * then pass URLs to the shared drawing view, file browser, recent list and editor controller. Undo
 * and redo only post notifications.
 */
using System;

using AppKit;
using Foundation;
using CoreGraphics;
using MobileCoreServices;
using ImageIO;

namespace PhotoEraser.Mac
{
    /// <summary>
    /// Register exposes this class to the Objective-C runtime as MainWindow, which is how the
    /// window object in the XIB is bound to this managed type.
    /// </summary>
    [Register("MainWindow")]
    public class MainWindow : NSWindow
    {

        /// <summary>
        /// Container for the editor screen. The right panel, both hide/show buttons and the editor
        /// view are added to it. It is pinned to all four edges of ContentView, so it covers
        /// exactly the same area as the home screen view.
        /// </summary>
        NSView _mainContentView;

        /// <summary>
        /// Pinned to the same four edges as _mainContentView. Only one of the two is meant to show
        /// at a time, switched through their Hidden flags by loadMainWindowContent and
        /// loadHomeScreenView.
        /// </summary>
        PERHomeScreen _homeScreenContentView;

        /// <summary>
        /// Toggle buttons whose cell state On means the panel is shown. The click handlers read the
        /// state after the toggle to choose hide or show, and the notification handlers set it so
        /// the button matches a change made elsewhere.
        /// </summary>
        NSButton _rightPanelHideShowButton;
        NSButton _bottomPanelHideShowButton;

        /// <summary>
        /// The controller is kept because SetSelectedImage tells it which folder and file to
        /// select.
        /// </summary>
        FileBrowserViewController _bottomPanelViewController;
        FileBrowserView _bottomPanelView;

        /// <summary>
        /// Public so other code can reach the outline controller. SetSelectedImage calls
        /// ResetSelection on it after every successful open.
        /// </summary>
        public PEROutlineViewController RightPanelViewController;
        NSView _rightPanelView;

        /// <summary>
        /// The same shared drawing view that the open, save and erase paths reach through
        /// PERImageDrawingView.sharedObject().
        /// </summary>
        PERImageDrawingView _middleView;

        PERBottomBarView _bottomBarView;

        /// <summary>
        /// Kept so hiding and showing only change a constant: 0 collapses a panel, and
        /// RIGHT_PANEL_WIDTH or BOTTOM_PANEL_HEIGHT restores it. The click handlers also report
        /// "constant == 0" to the bottom bar as the hidden state.
        /// </summary>
        NSLayoutConstraint _bottomPanelHeightConstraint, _rightPanelWidthConstraint;

        /// <summary>
        /// Four edge constraints per view, built in InitialiseContentViews and added to
        /// ContentView.
        /// </summary>
        NSLayoutConstraint[] _mainWindowConstraints, _homeScreenViewConstraints;

        /// <summary>
        /// Its view fills _mainContentView. Every opened URL is passed to it through OpenImage.
        /// </summary>
        PEREditorScreenController _editorViewController;
        /**
         * 0 : Already saved
         * 1 : No need to save
         * 2 : Saved (Succesfully saved)
         * 3 : Try to save but failed to save
         * 4 : Request to save but canceled
         **/
        public enum ShouldSaveResult
        {
            AlreadySaved,
            NoNeedToSave,
            SuccefullySaved,
            /// <summary>
            /// openFile, SetSelectedImage and loadHomeScreenView all stop on FailedToSave or
            /// CanceledSave, the two results that leave unsaved work in place. They go on for the
            /// other three results.
            /// </summary>
            FailedToSave,
            CanceledSave
        }
        /// <summary>
        /// Posted with a null object by the undo and redo toolbar buttons. The window does not undo
        /// anything itself; it only announces the tap for whichever observer handles it.
        /// </summary>
        public static string kUndoTappedNotification = "UndoTappedNotification";
        public static string kRedoTappedNotification = "RedoTappedNotification";

        #region Constructors

        // Called when created from unmanaged code
        public MainWindow(IntPtr handle) : base(handle)
        {
			
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public MainWindow(NSCoder coder) : base(coder)
        {
			
        }

        #endregion 
        /// <summary>
        /// The order matters. The panel setup reads _mainContentView, which InitialiseContentViews
        /// creates, and the bottom button pins to _rightPanelView, so the right panel must exist
        /// before the file browser panel.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            Title = "SolneVo Photo Eraser".ForKey ();
            setupToolbar();
            setupMenu();
            InitialiseContentViews();
            setupRightPanel();
            setupFileBrowserPanel();
			setupZoomControlPanel();
            setupImageProcessingPanel();
            setupEditorScreenView();
            // Called last in setup, so the window opens on the home screen with the toolbar
            // hidden. It passes through the same unsaved-work check as any later return to home.
            loadHomeScreenView ();
            registerObservers ();

            toolBar.RemoveItem(8);

            // These items are taken out of mainMenu only after setupMenu has set their images and
            // titles. The outlet properties still hold them afterwards.
            mainMenu.RemoveItem (shareMenuItem);
            mainMenu.RemoveItem (printMenuItem);
			mainMenu.RemoveItem (OptionsMenuItem);

            // NSWindow does not deliver mouse-moved events unless this flag is set.
            AcceptsMouseMovedEvents = true;
		}
                 
        /// <summary>
        /// Creates both full-size views and stacks them on ContentView. The home view is added
        /// second, so it sits above the editor content until one of them is hidden. The
        /// recent-files submenu is also filled here, so it has entries before any file is opened.
        /// </summary>
        void InitialiseContentViews ()
        {

            // The frame only sets a starting size. With autoresizing translation off, the four
            // edge constraints decide the real size and keep it matched to the window as it
            // resizes.
            _mainContentView = new NSView (ContentView.Frame);
            _mainContentView.TranslatesAutoresizingMaskIntoConstraints = false;

            _mainWindowConstraints = new NSLayoutConstraint[]{
                NSLayoutConstraint.Create (_mainContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_mainContentView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Trailing, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_mainContentView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Leading, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_mainContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            };

            updateOpenRecentFileSubMenu (PERRecentFileBrowserController.sharedObject ().RecentFilePathsArray);

            PERHomeScreenController homeScreenViewController = new PERHomeScreenController ();
            _homeScreenContentView = homeScreenViewController.View;
            _homeScreenContentView.TranslatesAutoresizingMaskIntoConstraints = false;
            _homeScreenViewConstraints = new NSLayoutConstraint[]{
				NSLayoutConstraint.Create (_homeScreenContentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_homeScreenContentView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Trailing, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_homeScreenContentView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Leading, 1.0f, 0.0f),
                NSLayoutConstraint.Create (_homeScreenContentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            };

            // A view has to be a subview of ContentView before constraints that relate it to
            // ContentView are added there.
            ContentView.AddSubview (_mainContentView); 
            ContentView.AddConstraints (_mainWindowConstraints);

            ContentView.AddSubview (_homeScreenContentView);
            ContentView.AddConstraints (_homeScreenViewConstraints);
        }

        /// <summary>
        /// Switches to the editor screen and starts it with the file browser view, the bottom bar
        /// and the right panel hidden. SetSelectedImage calls it before loading the chosen image.
        /// </summary>
        public void loadMainWindowContent ()
        {
			
            _mainContentView.Hidden = false;
            _homeScreenContentView.Hidden = true;

            _bottomPanelView.Hidden = true;
			_bottomBarView.Hidden = true;
            _rightPanelView.Hidden = true;

            // ShowMenuButtons carries false here, true in loadHomeScreenView, and false again from
            // the Cancel branch of ShouldSaveModifiedImage.
            NSNotificationCenter.DefaultCenter.PostNotificationName (new NSString("ShowMenuButtons"), NSObject.FromObject (false));
        }

        public void loadHomeScreenView ()
        {
            // If the user cancels or the save fails, the method returns before anything changes,
            // so the unsaved image stays on screen.
            ShouldSaveResult shouldSaveResult = ShouldSaveModifiedImage ();

            if (shouldSaveResult == ShouldSaveResult.FailedToSave ||
               shouldSaveResult == ShouldSaveResult.CanceledSave) {
                return;
            }

            NSNotificationCenter.DefaultCenter.PostNotificationName (new NSString ("ShowMenuButtons"), NSObject.FromObject (true));

            _mainContentView.Hidden = true;
            _homeScreenContentView.Hidden = false;
            // The toolbar, with Save, Undo and Redo, is hidden while the home screen shows.
            Toolbar.Visible = false;
        }

        void setupToolbar ()
        {
            // Each button gets a new cell so it can carry a normal image and a pressed image. With
            // MomentaryChange, the button shows AlternateImage while it is held down.
            saveBtn.Cell = new NSButtonCell {
                Image = ImageResource.SharedInstance ().SAVE_MENU_ICON,
                AlternateImage = ImageResource.SharedInstance ().SAVE_MENU_ICON_SELECTED,
                ImageScale = NSImageScale.ProportionallyDown,
                ImagePosition = NSCellImagePosition.ImageLeft,
                Title = "SAVE".ForKey (),
                State = NSCellStateValue.On,
                Bordered = false
            };
            saveBtn.SetButtonType (NSButtonType.MomentaryChange);
            saveBtn.Activated += SaveBtn_Activated;
            undoBtn.Cell = new NSButtonCell {
                Image = ImageResource.SharedInstance().UNDO_MENU_ICON,
                AlternateImage = ImageResource.SharedInstance().UNDO_MENU_ICON_SELECTED,
                ImageScale = NSImageScale.ProportionallyDown,
                ImagePosition = NSCellImagePosition.ImageOnly,
                State = NSCellStateValue.On,
                Bordered = false
            };
            // Command-Z triggers undo. Redo uses the same key with Shift added, so the two buttons
            // differ only by their modifier mask.
            undoBtn.ToolTip = "Undo (⌘ + Z)".ForKey();
            undoBtn.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            undoBtn.KeyEquivalent = "z";
            undoBtn.SetButtonType(NSButtonType.MomentaryChange);
            // Undo and redo start disabled. Only updateUndoRedoButtonState turns them on, when the
            // shared undo controller reports it can undo or redo.
            undoBtn.Enabled = false;
            undoBtn.Activated += UndoBtn_Activated;
            redoBtn.Cell = new NSButtonCell
            {
                Image = ImageResource.SharedInstance().REDO_MENU_ICON,
                AlternateImage = ImageResource.SharedInstance().REDO_MENU_ICON_SELECTED,
                ImageScale = NSImageScale.ProportionallyDown,
                ImagePosition = NSCellImagePosition.ImageOnly,
                State = NSCellStateValue.On,
                Bordered = false
            };
            redoBtn.SetButtonType(NSButtonType.MomentaryChange);
            redoBtn.ToolTip = "Redo (⌘ + Shift + Z)".ForKey();
            redoBtn.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask;
            redoBtn.KeyEquivalent = "z";
            redoBtn.Enabled = false;
            redoBtn.Activated += RedoBtn_Activated;

			Toolbar.AllowsUserCustomization = false;
        }

        /// <summary>
        /// Every item gets an icon from ImageResource, resized to 25 by 25 points, and a title
        /// passed through ForKey. Open, Save, Print and Exit also get Command key equivalents O, S,
        /// P and Q. Selecting mainMenuItem first makes the popup show it as its visible title.
        /// </summary>
        void setupMenu ()
        {
            mainMenuPopupBtn.SelectItem (mainMenuItem);
            mainMenuItem.Image =ImageResource.SharedInstance().MENU;
			mainMenuItem.Image.Size = new CGSize (25, 25);
            mainMenuItem.Title = "MENU".ForKey();

            homeMenuItem.Image = ImageResource.SharedInstance().HOME;
			homeMenuItem.Image.Size = new CGSize (25, 25);
            homeMenuItem.Title = "Home".ForKey();

            openMenuItem.Image = ImageResource.SharedInstance().OPEN_MENU_ICON;
			openMenuItem.Image.Size = new CGSize (25, 25);
            openMenuItem.Title = "Open".ForKey();
            openMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            openMenuItem.KeyEquivalent = "o";

            openRecentFileMenuItem.Image = ImageResource.SharedInstance().OPEN_MENU_ICON;
			openRecentFileMenuItem.Image.Size = new CGSize (25, 25);
            openRecentFileMenuItem.Title = "Open Recent File".ForKey();

            saveMenuItem.Image = ImageResource.SharedInstance().SAVE_MENU_ICON;
			saveMenuItem.Image.Size = new CGSize (25, 25);
            saveMenuItem.Title = "Save".ForKey();
            saveMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            saveMenuItem.KeyEquivalent = "s";

            printMenuItem.Image = ImageResource.SharedInstance().PRINT_MENU_ICON;
			printMenuItem.Image.Size = new CGSize (25, 25);
            printMenuItem.Title = "Print".ForKey();
            printMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            printMenuItem.KeyEquivalent = "p";

            shareMenuItem.Image = ImageResource.SharedInstance().SHARE_MENU_ICON;
			shareMenuItem.Image.Size = new CGSize (25, 25);
            shareMenuItem.Title = "Share".ForKey();

            OptionsMenuItem.Image = ImageResource.SharedInstance().OPTIONS_MENU_ICON;
			OptionsMenuItem.Image.Size = new CGSize (25, 25);
            OptionsMenuItem.Title = "Options".ForKey();

            helpMenuItem.Image = ImageResource.SharedInstance().HELP_ICON;
			helpMenuItem.Image.Size = new CGSize (25, 25);
            helpMenuItem.Title = "Help...".ForKey();

            exitMenuItem.Image = ImageResource.SharedInstance().EXIT_MENU_ICON;
			exitMenuItem.Image.Size = new CGSize (25, 25);
            exitMenuItem.Title = "Exit".ForKey();
            exitMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            exitMenuItem.KeyEquivalent = "q";

            //Share Menu
            shareOnFacebookMenuItem.Image = ImageResource.SharedInstance().SHARE_FACEBOOK;
			shareOnFacebookMenuItem.Image.Size = new CGSize (25, 25);
            shareOnFacebookMenuItem.Title = "Share on Facebook".ForKey();

            shareOnTwitterMenuItem.Image = ImageResource.SharedInstance().SHARE_TWITTER;
			shareOnTwitterMenuItem.Image.Size = new CGSize (25, 25);
            shareOnTwitterMenuItem.Title = "Share on Twitter".ForKey();

            importInFlickerMenuItem.Image = ImageResource.SharedInstance().IMPORT_FLICKER;
			importInFlickerMenuItem.Image.Size = new CGSize (25, 25);
            importInFlickerMenuItem.Title = "Import on Flicker".ForKey();

            importInGooglePhotosMenuItem.Image = ImageResource.SharedInstance().IMPORT_GOOGLE_PHOTOS;
			importInGooglePhotosMenuItem.Image.Size = new CGSize (25, 25);
            importInGooglePhotosMenuItem.Title = "Import on Google Photos".ForKey();

            sendAsPostcardMenuItem.Image = ImageResource.SharedInstance().SHARE_WITH_INSTACARD;
			sendAsPostcardMenuItem.Image.Size = new CGSize (25, 25);
            sendAsPostcardMenuItem.Title = "Send as Postcard".ForKey();

            //Options menu
            homePageMenuItem.Image = ImageResource.SharedInstance().HOMEPAGE;
			homePageMenuItem.Image.Size = new CGSize (25, 25);
            homePageMenuItem.Title = "Homepage".ForKey();

            checkForUpdates.Image = ImageResource.SharedInstance().CHECK_FOR_UPDATES;
			checkForUpdates.Image.Size = new CGSize (25, 25);
            checkForUpdates.Title = "Check for Updates".ForKey();

            aboutMenuItem.Image = ImageResource.SharedInstance().ABOUT;
			aboutMenuItem.Image.Size = new CGSize (25, 25);
            aboutMenuItem.Title = "About".ForKey();

            //Share Tool Option
            shareHeaderMenuItem.Image = ImageResource.SharedInstance().SHARE_MENU_ICON;
			shareHeaderMenuItem.Image.Size = new CGSize (25, 25);
            shareHeaderMenuItem.Title = "Share".ForKey();

            shareOnFacebookShareMenuItem.Image = ImageResource.SharedInstance().SHARE_FACEBOOK;
			shareOnFacebookShareMenuItem.Image.Size = new CGSize (25, 25);
            shareOnFacebookShareMenuItem.Title = "Share on Facebook".ForKey();

            shareOnTwitterShareMenuItem.Image = ImageResource.SharedInstance().SHARE_TWITTER;
			shareOnTwitterShareMenuItem.Image.Size = new CGSize (25, 25);
            shareOnTwitterShareMenuItem.Title = "Share on Twitter".ForKey();

            importInFlickerShareMenuItem.Image = ImageResource.SharedInstance().IMPORT_FLICKER;
			importInFlickerShareMenuItem.Image.Size = new CGSize (25, 25);
            importInFlickerShareMenuItem.Title = "Import on Flicker".ForKey();

            importInGoogleShareMenuItem.Image = ImageResource.SharedInstance().IMPORT_GOOGLE_PHOTOS;
			importInGoogleShareMenuItem.Image.Size = new CGSize (25, 25);
            importInGoogleShareMenuItem.Title = "Import on Google Photos".ForKey();

            sendAsPostcardShareMenuItem.Image = ImageResource.SharedInstance().SHARE_WITH_INSTACARD;
			sendAsPostcardShareMenuItem.Image.Size = new CGSize (25, 25);
            sendAsPostcardShareMenuItem.Title = "Send as Postcard".ForKey();
        }

        /// <summary>
        /// The button is added first because addRightPanelView pins the panel's trailing edge to
        /// the button's leading edge, so the button must already be in _mainContentView.
        /// </summary>
        void setupRightPanel ()
        {
            addRightPanelHideShowButton ();
            addRightPanelView ();
        }

        void addRightPanelHideShowButton ()
        {
            CGRect frame = _mainContentView.Frame;
            // The frame only seeds the size. The constraints below fix the width to
            // HIDE_SHOW_BUTTON_WIDTH and stretch the button from the top to the bottom of
            // _mainContentView.
            _rightPanelHideShowButton = new NSButton (new CGRect (0, 0,PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH , frame.Height));
            _rightPanelHideShowButton.Cell = new NSButtonCell {
                Image = ImageResource.SharedInstance ().SHOW_RIGHT_PANEL_ARROW,
                AlternateImage = ImageResource.SharedInstance ().HIDE_RIGHT_PANEL_ARROW,
                ImageScale = NSImageScale.ProportionallyDown,
                BackgroundColor = NSColor.FromCGColor (PERConstants.sharedObject ().DARK_BACKGROUND_COLOR),
                Bordered = false,
                State = NSCellStateValue.On
            };
            // Toggle flips the cell state on every click. The starting state On matches a visible
            // panel, and in that state the cell draws AlternateImage, the hide arrow.
            _rightPanelHideShowButton.SetButtonType (NSButtonType.Toggle);
            _rightPanelHideShowButton.Activated += hideShowRightPanel;

            _mainContentView.AddSubview (_rightPanelHideShowButton);
            _rightPanelHideShowButton.TranslatesAutoresizingMaskIntoConstraints = false;
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelHideShowButton,NSLayoutAttribute.Top, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Top, 1.0f, 0.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelHideShowButton,NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f));
            // A constant of 1 puts the button's trailing edge 1 point past the trailing edge of
            // _mainContentView.
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelHideShowButton,NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Trailing, 1.0f, 1.0f));
            // With no second item and a multiplier of 0, this is a fixed size: the width equals
            // the constant.
            _rightPanelHideShowButton.AddConstraint (NSLayoutConstraint.Create (_rightPanelHideShowButton,NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0.0f, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));
        }

        void addRightPanelView ()
        {
            CGRect frame = _mainContentView.Frame;
            // The starting frame hugs the right edge. For example, a 1000-point-wide content view
            // and a 240-point panel give x = 760. The constraints added below then take over the
            // layout.
            CGRect rightPanelFrame = new CGRect ((frame.Width - PERConstants.sharedObject().RIGHT_PANEL_WIDTH) , 0,PERConstants.sharedObject().RIGHT_PANEL_WIDTH , frame.Height);
            RightPanelViewController = new PEROutlineViewController(rightPanelFrame);
            _rightPanelView = RightPanelViewController.getOutlineView();

            _rightPanelView.TranslatesAutoresizingMaskIntoConstraints = false;
            // The view must be layer-backed to draw the 1-point black border through its layer.
            _rightPanelView.WantsLayer = true;
            _rightPanelView.Layer.BorderWidth = 1.0f;
            _rightPanelView.Layer.BorderColor = NSColor.Black.CGColor;
            _mainContentView.AddSubview (_rightPanelView);

            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelView,NSLayoutAttribute.Top, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Top, 1.0f, 0.0f));
            // The panel's trailing edge is the button's leading edge plus 1, so the panel stays
            // against the button and shifts if the button moves.
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelView,NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, _rightPanelHideShowButton, NSLayoutAttribute.Leading, 1.0f, 1.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_rightPanelView,NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f));
            // Stored in _rightPanelWidthConstraint. HideShowRightPanel(bool) switches its constant
            // between 0 and RIGHT_PANEL_WIDTH.
            _rightPanelWidthConstraint = NSLayoutConstraint.Create (_rightPanelView,NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0.0f,PERConstants.sharedObject().RIGHT_PANEL_WIDTH);
            _rightPanelView.AddConstraint (_rightPanelWidthConstraint);		
        }

        void setupFileBrowserPanel ()
        {
            addBottomPanelHideShowButton ();
            addBottomPanel ();
        }

        void addBottomPanelHideShowButton ()
        {
            CGRect frame = _mainContentView.Frame;
            // The frame is only a seed; the constraints below decide the button's real size and
            // position.
            _bottomPanelHideShowButton = new NSButton (new CGRect (0, 0, frame.Width, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));
            _bottomPanelHideShowButton.Cell = new NSButtonCell {
                Image = ImageResource.SharedInstance ().SHOW_BOTTOM_PANEL,
                AlternateImage = ImageResource.SharedInstance ().HIDE_BOTTOM_PANEL,
                ImageScale = NSImageScale.ProportionallyDown,
                BackgroundColor = NSColor.FromCGColor (PERConstants.sharedObject ().DARK_BACKGROUND_COLOR),
                Bordered = false,
                State = NSCellStateValue.On
            };
            _bottomPanelHideShowButton.SetButtonType (NSButtonType.Toggle);
            _bottomPanelHideShowButton.Activated += hideShowBottomPanel;

            _mainContentView.AddSubview (_bottomPanelHideShowButton);
            _bottomPanelHideShowButton.TranslatesAutoresizingMaskIntoConstraints = false;
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_bottomPanelHideShowButton,NSLayoutAttribute.Leading, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Leading, 1.0f, 0.0f));
            // The trailing edge follows the right panel's leading edge, plus 1. When the panel's
            // width drops to 0, that edge moves right and the button widens into the freed space.
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_bottomPanelHideShowButton,NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, _rightPanelView, NSLayoutAttribute.Leading, 1.0f, 1.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_bottomPanelHideShowButton,NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f));
            // The height reuses HIDE_SHOW_BUTTON_WIDTH, the constant that sets the right button's
            // width, so both toggle strips have the same thickness.
            _bottomPanelHideShowButton.AddConstraint (NSLayoutConstraint.Create (_bottomPanelHideShowButton,NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0.0f, PERConstants.sharedObject().HIDE_SHOW_BUTTON_WIDTH));
        }

        void addBottomPanel ()
        {	
            CGRect frame = _mainContentView.Frame;
                    
            // FileBrowserViewController creates the view; this method only adds the height
            // constraint, which starts at BOTTOM_PANEL_HEIGHT.
            _bottomPanelViewController = new FileBrowserViewController();
            _bottomPanelView = _bottomPanelViewController.View;
            // Kept, like the right panel's width, so the hide and show code can change its constant.
            _bottomPanelHeightConstraint = NSLayoutConstraint.Create (_bottomPanelView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0.0f, PERConstants.sharedObject().BOTTOM_PANEL_HEIGHT);
            _bottomPanelView.AddConstraint (_bottomPanelHeightConstraint);
        }

		void setupZoomControlPanel()
		{
            CGRect frame = _mainContentView.Frame;
			// Keeps the shared bottom bar so loadMainWindowContent can hide it.
			_bottomBarView = PERBottomBarView.sharedObject ();
        }

		void setupImageProcessingPanel ()
        {	CGRect frame = _mainContentView.Frame;
            // Keeps the shared drawing view, which EraseImage calls.
            _middleView = PERImageDrawingView.sharedObject ();
            
        }

        void setupEditorScreenView ()
        {
            // The editor view fills _mainContentView through its left, right, top and bottom
            // constraints.
            _editorViewController = new PEREditorScreenController ();
            _mainContentView.AddSubview (_editorViewController.View);
            _editorViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_editorViewController.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Top, 1.0f, 0.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_editorViewController.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Bottom, 1.0f, 0.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_editorViewController.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Left, 1.0f, 0.0f));
            _mainContentView.AddConstraint (NSLayoutConstraint.Create (_editorViewController.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _mainContentView, NSLayoutAttribute.Right, 1.0f, 0.0f));
        }

        private void registerObservers ()
        { 
            // Four observers: undo/redo availability, the erase request, and the bottom bar's two
            // hide/show requests. For those last two, the NSNotification overloads below read an
            // NSNumber from the notification's object.
            NSNotificationCenter.DefaultCenter.AddObserver (new NSString(PERUndoRedoController.kUpdateUndoRedoBtnStateNotification), updateUndoRedoButtonState);
            NSNotificationCenter.DefaultCenter.AddObserver (new NSString(PERSelectEraseSubViewController.kEraseNowNotification), EraseImage);

            NSNotificationCenter.DefaultCenter.AddObserver (new NSString(PERBottomBarView.kHideShowRightPanelNotification), HideShowRightPanel);
            NSNotificationCenter.DefaultCenter.AddObserver (new NSString(PERBottomBarView.kHideShowBottomPanelNotification), HideShowBottomPanel);
        }

        void EraseImage (NSNotification notification)
        {
            // Runs on every kEraseNowNotification. The notification's object is ignored.
            _middleView.Erase ();
        }

        void updateUndoRedoButtonState (NSNotification notification)
        {
            // CanUndo and CanRedo are read again each time, so the buttons follow the shared
            // controller and keep no state here. NeedsDisplay makes them redraw with their new
            // enabled look.
            undoBtn.Enabled = PERUndoRedoController.sharedObject ().CanUndo ();
            undoBtn.NeedsDisplay = true;
            redoBtn.Enabled = PERUndoRedoController.sharedObject ().CanRedo ();
            redoBtn.NeedsDisplay = true;
        }
        void hideShowRightPanel (object sender, EventArgs e)
        {

            // Activated fires after the Toggle button has already flipped its state, so On now
            // means "show": On gives HideShowRightPanel(false). The bottom bar is then told the
            // panel is hidden exactly when the width constant is 0.
            HideShowRightPanel (!(_rightPanelHideShowButton.Cell.State == NSCellStateValue.On));
            PERBottomBarView.sharedObject ().RightPanelHideShowBtnStateUpdated (_rightPanelWidthConstraint.Constant == 0);
        }

        void hideShowBottomPanel (object sender, EventArgs e)
        {
            // Same pattern as the right panel. The bottom bar learns the panel is hidden when the
            // height constant is 0.
            HideShowBottomPanel (!(_bottomPanelHideShowButton.Cell.State == NSCellStateValue.On));
            PERBottomBarView.sharedObject ().BottomPanelHideShowBtnStateUpdated (_bottomPanelHeightConstraint.Constant == 0);
        }

        void SaveBtn_Activated (object sender, EventArgs e)
        {
            // The bool from SaveFile is dropped here. A cancelled or failed save leaves the image
            // and the views as they are.
            SaveFile ();
        }
        void RedoBtn_Activated(object sender, EventArgs e)
        {
            NSNotificationCenter.DefaultCenter.PostNotificationName(MainWindow.kRedoTappedNotification, null);
        }

        void UndoBtn_Activated(object sender, EventArgs e)
        {
            NSNotificationCenter.DefaultCenter.PostNotificationName(MainWindow.kUndoTappedNotification, null);
        }

        private void HideShowRightPanel (NSNotification notification) {

            // The object must be an NSNumber, or the cast throws. The value 1 means show; anything
            // else hides, so a 0 sets the width to 0 and the button to Off. Setting the cell state
            // afterwards keeps the toggle matched to a change that came from the bottom bar.
            NSNumber shouldShow = (NSNumber)notification.Object;
            HideShowRightPanel (!shouldShow.Equals ((NSNumber)1));

            if (shouldShow.Equals ((NSNumber)1)) {
                _rightPanelHideShowButton.Cell.State = NSCellStateValue.On;
            } else {
                _rightPanelHideShowButton.Cell.State = NSCellStateValue.Off;
            }
        }

        private void HideShowRightPanel (bool shouldHide)
        {
            // Hiding the view and zeroing its width happen together. Because the bottom button is
            // tied to the panel's leading edge, it stretches into the space the panel gives up.
            _rightPanelView.Hidden = shouldHide;
            if (shouldHide)
                _rightPanelWidthConstraint.Constant = 0;
            else
                _rightPanelWidthConstraint.Constant = PERConstants.sharedObject().RIGHT_PANEL_WIDTH;
        }

        private void HideShowBottomPanel (NSNotification notification)
        {
            // Same contract as the right-panel handler: an NSNumber 1 shows the panel, any other
            // value hides it, and the button's cell state is updated to match.
            NSNumber shouldShow = (NSNumber)notification.Object;
            HideShowBottomPanel (!shouldShow.Equals ((NSNumber)1));
            if (shouldShow.Equals ((NSNumber)1)) {
                _bottomPanelHideShowButton.Cell.State = NSCellStateValue.On;
            } else {
                _bottomPanelHideShowButton.Cell.State = NSCellStateValue.Off;
            }
        }

        private void HideShowBottomPanel (bool shouldHide)
        {
            // Collapses by height alone: the constant goes to 0 to hide and back to
            // BOTTOM_PANEL_HEIGHT to show. This method does not change the view's Hidden flag.
            if (shouldHide)
                _bottomPanelHeightConstraint.Constant = 0;
            else
                _bottomPanelHeightConstraint.Constant = PERConstants.sharedObject().BOTTOM_PANEL_HEIGHT;
        }

		public void openFile()
		{
			// The unsaved-work question comes before the open panel, so a Cancel there ends the
			// call without showing the panel.
			ShouldSaveResult shouldSaveResult = ShouldSaveModifiedImage ();

			if (shouldSaveResult == ShouldSaveResult.FailedToSave ||
			    shouldSaveResult == ShouldSaveResult.CanceledSave) {
				return;
			}

			NSOpenPanel op = NSOpenPanel.OpenPanel;
			op.FloatingPanel = true;
			op.CanChooseDirectories = false;
			op.CanChooseFiles = true;

			// Extensions are listed without dots, as NSOpenPanel expects. Only files with these
			// extensions can be chosen.
			op.AllowedFileTypes = new string[] { "png", "jpeg", "jpg", "gif", "tiff", "ico", "bmp" };

			// A response of 1 is OK. A cancel returns 0 and nothing is loaded.
			int result = (int)op.RunModal ();
			try {

				if (result == 1) {

					var urls = op.Urls;
					if (urls != null) {

						// The loop ends after the first URL, so at most one image is opened.
						foreach (var theUrl in urls) {

							SetSelectedImage (theUrl);
							break;
						}
					}
				}
			} catch (Exception e) {
				// An exception while loading is printed to the console as a stack trace and is not
				// rethrown.
				Console.WriteLine (e.StackTrace);
			}
		}

		/// <summary>
		/// Every way of opening an image ends here. It returns true only when the file exists and
		/// all the load steps ran. When called from openFile, the save check runs a second time,
		/// but a "No Thanks" answer has already cleared the modified flag, so the user is not asked
		/// twice.
		/// </summary>
		public bool SetSelectedImage (NSUrl url)
		{
			ShouldSaveResult shouldSaveResult = ShouldSaveModifiedImage ();

			if (shouldSaveResult == ShouldSaveResult.FailedToSave ||
			    shouldSaveResult == ShouldSaveResult.CanceledSave) {
				return false;
			}

			// If the file has been deleted or renamed since it was chosen or listed, an alert is
			// shown and false is returned, and no view changes.
			if (NSFileManager.DefaultManager.FileExists (url.Path)) {
				
				// The editor screen is shown before the image is set, so the drawing view and
				// editor load into the visible layout.
				loadMainWindowContent ();

				NSUrl validatedUrl = ValidateOpenImageURL (url);

				PERImageDrawingView.sharedObject ().SetImage (validatedUrl);
				
                // The file browser gets the folder and the full path. For "/photos/a.png", that is
                // "/photos" and "/photos/a.png".
                _bottomPanelViewController.setSelectedFile (validatedUrl.RemoveLastPathComponent ().Path, validatedUrl.Path);
				// The recent list is updated before the submenu is rebuilt from it, so the file
				// just opened appears under Open Recent.
				PERRecentFileBrowserController.sharedObject ().UpdateRecentFilesPaths (validatedUrl.Path);
				updateOpenRecentFileSubMenu (PERRecentFileBrowserController.sharedObject ().RecentFilePathsArray);

                _editorViewController.OpenImage (validatedUrl);

                RightPanelViewController.ResetSelection ();

				return true;
			} else {

				NSAlert alert = new NSAlert ();
				alert.AddButton ("Ok".ForKey ());
				alert.MessageText = "Failed to open file. This file has been either deleted or renamed.".ForKey ();
				alert.AlertStyle = NSAlertStyle.Informational;
				alert.RunModal ();
				return false;
			}
		}
        /// <summary>
        /// Each branch tests the URL's PathExtension with a case-insensitive EndsWith. When no
        /// branch matches, the url passed in is returned unchanged.
        /// </summary>
        NSUrl ValidateOpenImageURL(NSUrl url)
		{
            if (url.PathExtension.EndsWith (".png", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".png");
            } else if (url.PathExtension.EndsWith (".gif", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".gif");
            } else if (url.PathExtension.EndsWith (".jpeg", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".jpeg");
            } else if (url.PathExtension.EndsWith (".tiff", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".tiff");
            } else if (url.PathExtension.EndsWith (".ico", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".ico");
            } else if (url.PathExtension.EndsWith (".bmp", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".bmp");
            } else if (url.PathExtension.EndsWith (".jpg", StringComparison.CurrentCultureIgnoreCase)) {
				url = url.RemovePathExtension ().AppendPathExtension (".jpg");
			}

			return url;
		}

		public bool SaveFile ()
		{
			// Uses the drawing view's current image and the URL it was loaded from. Returns false
			// when there is no image, the panel is cancelled, no encoder fits the chosen
			// extension, or writing fails.
			CGImage image = PERImageDrawingView.sharedObject ().Image;
			NSUrl url = PERImageDrawingView.sharedObject ().FilePath;

			if (image != null) {

				NSSavePanel savePanel = NSSavePanel.SavePanel;
				savePanel.FloatingPanel = true;
				savePanel.CanSelectHiddenExtension = true;
				savePanel.CanCreateDirectories = true;

                savePanel.AllowedFileTypes = new string[] { "png", "jpeg", "jpg", "gif", "tiff", "ico", "bmp" };
                savePanel.Title = "Save As".ForKey ();
                savePanel.DirectoryUrl = url.RemoveLastPathComponent ();
                // Suggests a name next to the original: "a.png" in "/photos" becomes "a_fixed.png"
                // in the same folder.
                savePanel.NameFieldStringValue = url.RemovePathExtension ().LastPathComponent + "_fixed.".ForKey () + url.PathExtension;

                // 1 is the OK response of the save panel.
                if (savePanel.RunModal () == 1) {

					string path = savePanel.Url.Path;

					NSError error = null;
					// The encoder is picked from the extension of the path the user chose, not
					// from the original file's type.
					NSData data = convertImageToType (image, path);
					// With atomically set to true, NSData writes to a temporary file first and
					// then moves it into place.
					if (data != null && data.Save (savePanel.Url, true, out error)) {
						// After a successful write, the drawing view is pointed at the saved copy,
						// and the file browser is told to refresh so the new file shows up.
						PERImageDrawingView.sharedObject ().SetImage (savePanel.Url);
						NSNotificationCenter.DefaultCenter.PostNotificationName (FileBrowserViewController.Refresh, null);
						return true;
					}
				}
			}

			return false;
		}

		private NSData convertImageToType (CGImage image, string url)
		{
            // ImageIO encodes into imageData in memory. The destination is created for exactly one
            // image, and Close finalizes the data.
            NSMutableData imageData = new NSMutableData();
            CGImageDestination dest = null;

            // Matching is case-insensitive on the end of the path. For example, "a_fixed.JPG"
            // takes the jpeg/jpg branch and yields JPEG data.
            if (url.EndsWith (".png", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.PNG, 1);
            } else if (url.EndsWith (".gif", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.GIF, 1);
            } else if (url.EndsWith (".jpeg", StringComparison.CurrentCultureIgnoreCase) || url.EndsWith (".jpg", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.JPEG, 1);
            } else if (url.EndsWith (".tiff", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.TIFF, 1);
            } else if (url.EndsWith (".ico", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.ICO, 1);
            } else if (url.EndsWith (".bmp", StringComparison.CurrentCultureIgnoreCase)) {
                dest = CGImageDestination.Create (imageData, UTType.BMP, 1);
            }

            // An extension outside the six handled types leaves dest null. The method then returns
            // null, which SaveFile treats as a failed save.
            if (dest != null) {
				// Passing null options uses the encoder's default settings.
				dest.AddImage (image, null);
				dest.Close ();
			} else {
				return null;
			}

			return imageData;
		}

		public ShouldSaveResult ShouldSaveModifiedImage ()
		{
			// The user is asked only when the drawing view reports changes; otherwise the method
			// returns AlreadySaved at once.
			if (PERImageDrawingView.sharedObject().IsModified) {
				NSAlert alert = new NSAlert{
					AlertStyle = NSAlertStyle.Warning,
					MessageText = "Save Warning".ForKey (),
					InformativeText = "The current work hasn't been saved.Do you want to save it?".ForKey ()
				};

				alert.AddButton ("Save".ForKey ());
				alert.AddButton ("No Thanks".ForKey ());
				alert.AddButton ("Cancel".ForKey ());

				// NSAlert numbers its buttons in the order they were added: 1000 for Save, 1001
				// for No Thanks, 1002 for Cancel. Cancel falls to the default branch.
				switch (alert.RunModal ()) {

				case 1000:

					// A cancelled save panel also counts as FailedToSave, because SaveFile returns
					// false for it.
					if (SaveFile () == false) {
						return ShouldSaveResult.FailedToSave;
					}

					return ShouldSaveResult.SuccefullySaved;


				case 1001:
					// Clearing the flag marks the changes as discarded, so later checks return
					// AlreadySaved without asking again.
					PERImageDrawingView.sharedObject().setIsModified(false);
					return ShouldSaveResult.NoNeedToSave;

				default:
					NSNotificationCenter.DefaultCenter.PostNotificationName ("ShowMenuButtons", NSObject.FromObject (false));
					return ShouldSaveResult.CanceledSave;

				}
            }
            else {
                return ShouldSaveResult.AlreadySaved;
			}
		}

        void resetCursor (CGPoint location)
        {
        }

        /// <summary>
        /// Rebuilds the submenu from scratch on every call, one item per path in the array, in
        /// array order. An empty array leaves the submenu empty. It is called at startup and after
        /// each successful open.
        /// </summary>
        public void updateOpenRecentFileSubMenu (NSMutableArray recentFilePathsArray)
        {
            openRecentFilesSubMenu.RemoveAllItems ();
            for (int i = 0; i < recentFilePathsArray.Count; ++i) {
                
                // Each array entry must be an NSString path. FileBrowserModel turns it into the
                // file name used as the title and a small icon.
                FileBrowserModel item = new FileBrowserModel (recentFilePathsArray.GetItem<NSString> ((nuint)i));
                NSMenuItem menuItem = new NSMenuItem (item.fileName);
                menuItem.Image = item.SmallIcon;
                menuItem.RepresentedObject = new NSString (item.filePath);

                // The handler reads the path from the clicked item's RepresentedObject rather than
                // a loop variable. It then runs SetSelectedImage on the main thread, so the usual
                // save check and missing-file alert apply.
                menuItem.Activated += delegate(object sender, EventArgs e) {

                    NSString selectedFilePath = (NSString)((NSMenuItem)sender).RepresentedObject;
                    InvokeOnMainThread (delegate {
                        SetSelectedImage (new NSUrl (selectedFilePath.ToString ()));
                    });
                };

                openRecentFilesSubMenu.AddItem (menuItem);
            }
        }

    
        #region -----IBActions
        [Action("aboutTapped:")]
        void aboutTapped(NSObject sender)
        {
            PERAboutWindowController aboutWindow = new PERAboutWindowController();
            // RunModalForWindow blocks this window's event handling until the about window's modal
            // session ends.
            NSApplication.SharedApplication.RunModalForWindow(aboutWindow.Window);
        }

        [Action("checkForUpdatesTapped:")]
        void checkForUpdatesTapped(NSObject sender)
        {

        }

        [Action("homePageTapped:")]
        void homePageTapped(NSObject sender)
        {
            // NSWorkspace opens the URL held in PERConstants with the system's default handler.
            NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_URL);
        }

        [Action("importInFlickerTapped:")]
        void importInFlickerTapped(NSObject sender)
        {

        }

        [Action("importInGooglePhotoTapped:")]
        void importInGooglePhotoTapped(NSObject sender)
        {

        }

        [Action("menuTapped:")]
        void menuTapped(NSObject sender)
        {

            // GetType() compared with typeof requires the exact type, so a subclass of
            // NSPopUpButton is ignored.
            if (sender.GetType() == typeof(NSPopUpButton)) {

                // The chosen item is read before the popup is reset to mainMenuItem, so the popup
                // keeps showing the MENU header after any choice.
                NSMenuItem selectedItem = ((NSPopUpButton)sender).SelectedItem;

                if (selectedItem != mainMenuItem)
                    ((NSPopUpButton)sender).SelectItem(mainMenuItem);

                // Open and Home both run the unsaved-work check, through openFile and
                // loadHomeScreenView. Save goes straight to the save panel.
                if (selectedItem == openMenuItem) {
                    openFile();
                } else if (selectedItem == homeMenuItem) {
                    loadHomeScreenView ();
                } else if (selectedItem == openRecentFileMenuItem) {

                } else if (selectedItem == saveMenuItem) {
                    SaveFile();
                } else if (selectedItem == printMenuItem) {
                } else if (selectedItem == shareMenuItem) {

                } else if (selectedItem == OptionsMenuItem) {

                } else if (selectedItem == helpMenuItem) {

                } else if (selectedItem == exitMenuItem) {
                    // Terminate asks the application to quit. The unsaved-work prompt is not shown
                    // on this path.
                    NSApplication.SharedApplication.Terminate(this);
                }
            }
        }

        [Action("sendAsPostCardTapped:")]
        void sendAsPostCardTapped(NSObject sender)
        {
            
        }

        [Action("shareOnFaceBookTapped:")]
        void shareOnFaceBookTapped(NSObject sender)
        {

        }

        [Action("shareOnTwitterTapped:")]
        void shareOnTwitterTapped(NSObject sender)
        {
            
        }

        /// <summary>
        /// Reselects the header item after any choice, so the share popup keeps showing its "Share"
        /// title. The cast throws if the sender is not a popup button.
        /// </summary>
        [Action("sharePopUpBtnTapped:")]
        void sharePopUpBtnTapped(NSObject sender)
        {
            ((NSPopUpButton)sender).SelectItem(shareHeaderMenuItem);
        }

        [Action("shareTapped:")]
        void shareTapped(NSObject sender)
        {
            
        }
        #endregion

        #region -----Properties
        /// <summary>
        /// Outlet properties are filled from the XIB's connections before AwakeFromNib runs, which
        /// is where setupToolbar and setupMenu first use them.
        /// </summary>
        [Outlet]
        NSMenuItem aboutMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem checkForUpdates
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem exitMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem helpMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem homeMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem homePageMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem importInFlickerMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem importInFlickerShareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem importInGooglePhotosMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem importInGoogleShareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenu mainMenu
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem mainMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSPopUpButton mainMenuPopupBtn
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem openMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem openRecentFileMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenu openRecentFilesSubMenu
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem OptionsMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem printMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSButton redoBtn
        {
            get;
            set;
        }

        [Outlet]
        NSButton saveBtn
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem saveMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem sendAsPostcardMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem sendAsPostcardShareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSToolbarItem shareBtn
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareHeaderMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenu shareMenu
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareOnFacebookMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareOnFacebookShareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareOnTwitterMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSMenuItem shareOnTwitterShareMenuItem
        {
            get;
            set;
        }

        [Outlet]
        NSPopUpButton sharePopUpButton
        {
            get;
            set;
        }

        [Outlet]
        NSToolbar toolBar
        {
            get;
            set;
        }

        [Outlet]
        NSButton undoBtn
        {
            get;
            set;
        }
        #endregion


        /// <summary>
        /// Disposes the managed wrapper of each outlet and then nulls the property. The null checks
        /// skip outlets that were never connected or were already released.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (toolBar != null) {
                toolBar.Dispose();
                toolBar = null;
            }

            if (mainMenu != null) {
                mainMenu.Dispose();
                mainMenu = null;
            }

            if (aboutMenuItem != null) {
                aboutMenuItem.Dispose();
                aboutMenuItem = null;
            }

            if (checkForUpdates != null) {
                checkForUpdates.Dispose();
                checkForUpdates = null;
            }

            if (exitMenuItem != null) {
                exitMenuItem.Dispose();
                exitMenuItem = null;
            }

            if (helpMenuItem != null) {
                helpMenuItem.Dispose();
                helpMenuItem = null;
            }

            if (homeMenuItem != null) {
                homeMenuItem.Dispose();
                homeMenuItem = null;
            }

            if (homePageMenuItem != null) {
                homePageMenuItem.Dispose();
                homePageMenuItem = null;
            }

            if (importInFlickerMenuItem != null) {
                importInFlickerMenuItem.Dispose();
                importInFlickerMenuItem = null;
            }

            if (importInFlickerShareMenuItem != null) {
                importInFlickerShareMenuItem.Dispose();
                importInFlickerShareMenuItem = null;
            }

            if (importInGooglePhotosMenuItem != null) {
                importInGooglePhotosMenuItem.Dispose();
                importInGooglePhotosMenuItem = null;
            }

            if (importInGoogleShareMenuItem != null) {
                importInGoogleShareMenuItem.Dispose();
                importInGoogleShareMenuItem = null;
            }

            if (mainMenuItem != null) {
                mainMenuItem.Dispose();
                mainMenuItem = null;
            }

            if (mainMenuPopupBtn != null) {
                mainMenuPopupBtn.Dispose();
                mainMenuPopupBtn = null;
            }

            if (openMenuItem != null) {
                openMenuItem.Dispose();
                openMenuItem = null;
            }

            if (openRecentFileMenuItem != null) {
                openRecentFileMenuItem.Dispose();
                openRecentFileMenuItem = null;
            }

            if (openRecentFilesSubMenu != null) {
                openRecentFilesSubMenu.Dispose();
                openRecentFilesSubMenu = null;
            }

            if (OptionsMenuItem != null) {
                OptionsMenuItem.Dispose();
                OptionsMenuItem = null;
            }

            if (printMenuItem != null) {
                printMenuItem.Dispose();
                printMenuItem = null;
            }

            if (redoBtn != null) {
                redoBtn.Dispose();
                redoBtn = null;
            }

            if (saveBtn != null) {
                saveBtn.Dispose();
                saveBtn = null;
            }

            if (saveMenuItem != null) {
                saveMenuItem.Dispose();
                saveMenuItem = null;
            }

            if (sendAsPostcardMenuItem != null) {
                sendAsPostcardMenuItem.Dispose();
                sendAsPostcardMenuItem = null;
            }

            if (sendAsPostcardShareMenuItem != null) {
                sendAsPostcardShareMenuItem.Dispose();
                sendAsPostcardShareMenuItem = null;
            }

            if (shareBtn != null) {
                shareBtn.Dispose();
                shareBtn = null;
            }

            if (shareHeaderMenuItem != null) {
                shareHeaderMenuItem.Dispose();
                shareHeaderMenuItem = null;
            }

            if (shareMenu != null) {
                shareMenu.Dispose();
                shareMenu = null;
            }

            if (shareMenuItem != null) {
                shareMenuItem.Dispose();
                shareMenuItem = null;
            }

            if (shareOnFacebookMenuItem != null) {
                shareOnFacebookMenuItem.Dispose();
                shareOnFacebookMenuItem = null;
            }

            if (shareOnFacebookShareMenuItem != null) {
                shareOnFacebookShareMenuItem.Dispose();
                shareOnFacebookShareMenuItem = null;
            }

            if (shareOnTwitterMenuItem != null) {
                shareOnTwitterMenuItem.Dispose();
                shareOnTwitterMenuItem = null;
            }

            if (shareOnTwitterShareMenuItem != null) {
                shareOnTwitterShareMenuItem.Dispose();
                shareOnTwitterShareMenuItem = null;
            }

            if (sharePopUpButton != null) {
                sharePopUpButton.Dispose();
                sharePopUpButton = null;
            }

            if (undoBtn != null) {
                undoBtn.Dispose();
                undoBtn = null;
            }
        }
    }
}
