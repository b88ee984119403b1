/*
 * Draws and drives the home screen: a background with a corner image, four tabs along the top, and
 * a content area that shows either the recent-files view or the help view. updateUI titles the
 * tabs, attaches their Clicked handlers and opens the recent-files view. loadHelpSubview and
 * loadRecentFilesSubview swap the subview of bottomContentView and its constraints, and record
 * which view shows in _currentVisibleView. loadHelpSubview also rebuilds the top menu buttons as
 * toggles with tracking areas. MouseEntered and MouseExited flip their cell state to show a hover
 * look.
 */
using System;
using System.Linq;
using CoreGraphics;
using Foundation;
using AppKit;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// PERHomeScreen is the base class for the Home screen of the application.
	/// This screen acts as the welcome screen for the user and provides an option to open/import photo in the application.
	/// </summary>
	[Register("PERHomeScreen")]
	public class PERHomeScreen : NSView
	{
		/// <summary>
		/// Hover areas, matched by reference in MouseEntered and MouseExited. loadHelpSubview
		/// replaces the four menu-button ones each time it runs.
		/// </summary>
		NSTrackingArea homePageBtnTrackingArea;
		NSTrackingArea checkUpdateBtnTrackingArea;
		NSTrackingArea optionsBtnTrackingArea;
		NSTrackingArea aboutBtnTrackingArea;
		NSTrackingArea openBtnTrackingArea;
		NSTrackingArea recentFileBtnTrackingArea;
		NSTrackingArea helpBtnTrackingArea;
		/// <summary>
		/// Base size for the menu button titles, which are built with fontSize - 4, that is 18.
		/// </summary>
		int fontSize = 22;
		/// <summary>
		/// The constraints added along with each view are kept so that exactly these can be removed
		/// when the other view takes its place.
		/// </summary>
		NSLayoutConstraint[] _helpSubviewConstraint;
		NSLayoutConstraint[] _recentFilesSubviewConstraint;
		NSView _recentFilesCollectionView;

		/// <summary>
		/// Which of the two views fills bottomContentView. MouseExited reads it to keep the
		/// matching button's hover look.
		/// </summary>
		enum HOME_SCREEN_VISIBLE_VIEW_OPTIONS
		{
			RECENT_FILE_VIEW,
			HELP_VIEW
		};

		/// <summary>
		/// Until a load method sets it, this holds RECENT_FILE_VIEW, the enum's first value.
		/// </summary>
		HOME_SCREEN_VISIBLE_VIEW_OPTIONS _currentVisibleView;

		#region outlets
		[Outlet]
		NSButton aboutBtn { get; set; }

		[Outlet]
		NSView bottomContentView { get; set; }

		[Outlet]
		NSButton checkForUpdatesBtn { get; set; }

		[Outlet]
		NSButton helpBtn { get; set; }

		[Outlet]
		HomeMenuButton helpTabBtn { get; set; }

		[Outlet]
		NSView helpView { get; set; }

		[Outlet]
		NSButton homePageBtn { get; set; }

		[Outlet]
		NSButton openBtn { get; set; }

		[Outlet]
		HomeMenuButton openTabBtn { get; set; }

		[Outlet]
		NSButton optionsBtn { get; set; }

		[Outlet]
		NSTextField photoEraserTitle { get; set; }

		[Outlet]
		NSButton recentFileBtn { get; set; }

		[Outlet]
		HomeMenuButton recentTabBtn { get; set; }

		[Outlet]
		HomeMenuButton tutorialsTabBtn { get; set; }
		#endregion

		#region Constructors
        public PERHomeScreen(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public PERHomeScreen(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        void Initialize()
        {
        }
		#endregion

		public override void DrawRect(CGRect dirtyRect)
		{
			CGContext g = NSGraphicsContext.CurrentContext.GraphicsPort;
			g.SetFillColor(PERConstants.sharedObject().HOME_SCREEN_BACKGROUND_COLOR);
			// Only the dirty rectangle is filled, but the corner image below is drawn whole on
			// every pass.
			g.FillRect(dirtyRect);
			// Draws a 600 by 600 image at the top-right corner in the default bottom-left-origin
			// coordinates. For example, a 1000 by 700 frame places it at (400, 100).
			ImageResource.SharedInstance().HOME_SCREEN_BACKGROUND.Draw(new CGRect(Frame.Width - 600, Frame.Height - 600, 600, 600));
		}

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }

		/// <summary>
		/// Each call attaches another Clicked handler to every tab, so this is meant to run once.
		/// PERHomeScreenController guards it with _uiUpdated.
		/// </summary>
		public void updateUI()
		{
			//title
			photoEraserTitle.StringValue = "SolneVo Photo Eraser".ForKey();
			photoEraserTitle.TextColor = NSColor.White;
			//top tabs
			openTabBtn.Title = "Open...".ForKey();
			openTabBtn.Clicked += OpenTabBtnClicked;
			recentTabBtn.Title = "Recent Files".ForKey();
			recentTabBtn.Clicked += RecentTabBtnClicked;
			tutorialsTabBtn.Title = "Tutorials".ForKey();
			tutorialsTabBtn.Clicked += TutorialsTabBtnClicked;
			helpTabBtn.Title = "Help".ForKey();
			helpTabBtn.Clicked += HelpTabBtnClicked;
			//load recent files by default
			RecentTabBtnClicked(null, null);
			recentTabBtn.IsSelected = true;
		}

		private void OpenTabBtnClicked(object sender, EventArgs e)
		{
			// The content area is left as it is, and only the tab highlighting changes. The cast
			// requires the hosting window to be a MainWindow.
			DeactivateTabButtons(openTabBtn);
			((MainWindow)Window).openFile();
		}

		private void RecentTabBtnClicked(object sender, EventArgs e)
		{
			DeactivateTabButtons(recentTabBtn);
			// Once helpView leaves its superview, AppKit drops the constraints tying it to
			// bottomContentView. The Contains check in loadRecentFilesSubview then finds it gone
			// and skips its own removal.
			helpView.RemoveFromSuperview();
			loadRecentFilesSubview();
		}

		private void TutorialsTabBtnClicked(object sender, EventArgs e)
		{
			// Only clears the other tabs' highlighting and leaves the content area unchanged.
			DeactivateTabButtons(tutorialsTabBtn);
		}

		private void HelpTabBtnClicked(object sender, EventArgs e)
		{
			DeactivateTabButtons(helpTabBtn);
			loadHelpSubview();
		}

		/// <summary>
		/// Clears IsSelected on every tab except the given one, and leaves the given tab's state as
		/// it is.
		/// </summary>
		private void DeactivateTabButtons(HomeMenuButton withoutTabButton)
		{
			if (withoutTabButton != openTabBtn) 
			{
				openTabBtn.IsSelected = false;
			}
			if (withoutTabButton != recentTabBtn) 
			{
				recentTabBtn.IsSelected = false;
			}
			if(withoutTabButton != tutorialsTabBtn)
			{
				tutorialsTabBtn.IsSelected = false;
			}
			if(withoutTabButton != helpTabBtn)
			{
				helpTabBtn.IsSelected = false;
			}
		}

		void HomePageBtn_Activated(object sender, EventArgs e)
		{
			NSWorkspace.SharedWorkspace.OpenUrl(PERConstants.sharedObject().TELRANIX_URL);
		}

		void CheckForUpdatesBtn_Activated(object sender, EventArgs e)
		{
		}

		void OptionsBtn_Activated(object sender, EventArgs e)
		{
			// Hovering has already set the toggle On, so the click flips it to Off. This line sets
			// it back to On, so the alternate look stays until MouseExited turns it Off.
			optionsBtn.Cell.State = NSCellStateValue.On;
		}

		void AboutBtn_Activated(object sender, EventArgs e)
		{
			// The controller loads the PERAboutWindow nib; its Window property returns that
			// window.
			PERAboutWindowController aboutWindowController = new PERAboutWindowController();
			// Blocks here until StopModal is called. The about window calls it from its close
			// button and from its WillClose handler.
			NSApplication.SharedApplication.RunModalForWindow(aboutWindowController.Window);
		}

		public override void MouseEntered(NSEvent theEvent)
		{
			// The checks run in order and stop at the first tracking area equal to the event's.
			// State On makes a toggle cell show its alternate image and highlighted title.
			if (theEvent.TrackingArea == homePageBtnTrackingArea)
			{
				homePageBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == checkUpdateBtnTrackingArea)
			{
				checkForUpdatesBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == optionsBtnTrackingArea)
			{
				optionsBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == aboutBtnTrackingArea)
			{
				aboutBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == openBtnTrackingArea)
			{
				openBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == recentFileBtnTrackingArea)
			{
				recentFileBtn.Cell.State = NSCellStateValue.On;
				return;
			}
			if (theEvent.TrackingArea == helpBtnTrackingArea)
			{
				helpBtn.Cell.State = NSCellStateValue.On;
				return;
			}
		}

		public override void MouseExited(NSEvent theEvent)
		{
			if (theEvent.TrackingArea == homePageBtnTrackingArea)
			{
				homePageBtn.Cell.State = NSCellStateValue.Off;
				return;
			}
			if (theEvent.TrackingArea == checkUpdateBtnTrackingArea)
			{
				checkForUpdatesBtn.Cell.State = NSCellStateValue.Off;
				return;
			}
			if (theEvent.TrackingArea == optionsBtnTrackingArea)
			{
				optionsBtn.Cell.State = NSCellStateValue.Off;
				return;
			}
			if (theEvent.TrackingArea == aboutBtnTrackingArea)
			{
				aboutBtn.Cell.State = NSCellStateValue.Off;
				return;
			}
			if (theEvent.TrackingArea == openBtnTrackingArea)
			{
				openBtn.Cell.State = NSCellStateValue.Off;
				return;
			}
			// The recent-files and help buttons keep their On look while their own view is
			// showing. For example, with RECENT_FILE_VIEW current, leaving recentFileBtn's area
			// changes nothing.
			if (_currentVisibleView != HOME_SCREEN_VISIBLE_VIEW_OPTIONS.RECENT_FILE_VIEW) 
			{
				if (theEvent.TrackingArea == recentFileBtnTrackingArea)
				{
					recentFileBtn.Cell.State = NSCellStateValue.Off;
					return;
				}
			} 
			if (_currentVisibleView != HOME_SCREEN_VISIBLE_VIEW_OPTIONS.HELP_VIEW) 
			{
				if (theEvent.TrackingArea == helpBtnTrackingArea)
				{
					helpBtn.Cell.State = NSCellStateValue.Off;
					return;
				}
			}
		}

		void loadHelpSubview()
		{
			// Set before the swap, so MouseExited sees the new view straight away.
			_currentVisibleView = HOME_SCREEN_VISIBLE_VIEW_OPTIONS.HELP_VIEW;
			// The recent-files view is detached only if it is present. Its constraints are removed
			// first, using the array kept from the last time it was loaded.
			if (bottomContentView.Subviews.Contains(_recentFilesCollectionView)) 
			{
				bottomContentView.RemoveConstraints(_recentFilesSubviewConstraint);
				_recentFilesCollectionView.RemoveFromSuperview();
			}
			bottomContentView.AddSubview(helpView);
			// Without this, autoresizing constraints would conflict with the four edge constraints
			// that size helpView.
			helpView.TranslatesAutoresizingMaskIntoConstraints	= false;
			// A multiplier of 1 and a constant of 0 pin each edge of helpView to the same edge of
			// bottomContentView, so it fills the whole area.
			_helpSubviewConstraint = new NSLayoutConstraint[] 
			{
				NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(helpView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Bottom, 1, 0),
			};
			bottomContentView.AddConstraints(_helpSubviewConstraint);

			//top menu bar
			homePageBtn.Cell = new NSButtonCell() 
			{ 
				Image = ImageResource.SharedInstance().HOMEPAGE_WHITE,
				AlternateImage = ImageResource.SharedInstance().HOMEPAGE_SELECTED,
				ImagePosition = NSCellImagePosition.ImageLeft,
				ImageScale = NSImageScale.ProportionallyDown,
				Bordered = false,
				AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" "+"Homepage".ForKey(),
					(fontSize - 4),
					NSColor.White,
					NSTextAlignment.Left),
				AttributedAlternateTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "Homepage".ForKey(),
					(fontSize - 4),
					NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR),
					NSTextAlignment.Left)
			};
			// The tracking areas are made each time the help view loads, and the ones from the last
			// load are removed first, so each button keeps one. Their rectangles are each button's
			// own bounds.
			if (homePageBtnTrackingArea != null) homePageBtn.RemoveTrackingArea(homePageBtnTrackingArea);
			// ActiveAlways keeps hover tracking on even when the window is not key. With this view
			// as owner, the events arrive in MouseEntered and MouseExited.
			homePageBtnTrackingArea = new NSTrackingArea(homePageBtn.Bounds,(NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways), this, null);
			homePageBtn.AddTrackingArea(homePageBtnTrackingArea);
			// A toggle shows AlternateImage and AttributedAlternateTitle while its State is On,
			// which is how the hover state becomes visible.
			homePageBtn.SetButtonType(NSButtonType.Toggle);
			// Removing the handler before adding it leaves exactly one attached, however many
			// times the help view loads.
			homePageBtn.Activated -= HomePageBtn_Activated;
			homePageBtn.Activated += HomePageBtn_Activated;

			checkForUpdatesBtn.Cell = new NSButtonCell()
			{
				Image = ImageResource.SharedInstance().CHECK_FOR_UPDATES_WHITE,
				AlternateImage = ImageResource.SharedInstance().CHECK_FOR_UPDATES_SELECTED,
				ImagePosition = NSCellImagePosition.ImageLeft,
				ImageScale = NSImageScale.ProportionallyDown,
				Bordered = false,
				AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "Check for Updates".ForKey(),
					(fontSize - 4),
					NSColor.White,
					NSTextAlignment.Left),
				AttributedAlternateTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "Check for Updates".ForKey(),
					(fontSize - 4),
					NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR),
					NSTextAlignment.Left)
			};
			if (checkUpdateBtnTrackingArea != null) checkForUpdatesBtn.RemoveTrackingArea(checkUpdateBtnTrackingArea);
			checkUpdateBtnTrackingArea = new NSTrackingArea(checkForUpdatesBtn.Bounds, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways), this, null);
			checkForUpdatesBtn.AddTrackingArea(checkUpdateBtnTrackingArea);
			checkForUpdatesBtn.SetButtonType(NSButtonType.Toggle);
			checkForUpdatesBtn.Activated += CheckForUpdatesBtn_Activated;

			optionsBtn.Cell = new NSButtonCell()
			{
				Image = ImageResource.SharedInstance().OPTIONS_MENU_ICON_WHITE,
				AlternateImage = ImageResource.SharedInstance().OPTIONS_MENU_ICON_SELECTED,
				ImagePosition = NSCellImagePosition.ImageLeft,
				ImageScale = NSImageScale.ProportionallyDown,
				Bordered = false,
				AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "Options".ForKey(),
					(fontSize - 4),
					NSColor.White,
					NSTextAlignment.Left),
				AttributedAlternateTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "Options".ForKey(),
					(fontSize - 4),
					NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR),
					NSTextAlignment.Left)
			};
			if (optionsBtnTrackingArea != null) optionsBtn.RemoveTrackingArea(optionsBtnTrackingArea);
			optionsBtnTrackingArea = new NSTrackingArea(optionsBtn.Bounds, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways), this, null);
			optionsBtn.AddTrackingArea(optionsBtnTrackingArea);
			optionsBtn.SetButtonType(NSButtonType.Toggle);
			optionsBtn.Activated += OptionsBtn_Activated;

			aboutBtn.Cell = new NSButtonCell()
			{
				Image = ImageResource.SharedInstance().ABOUT_WHITE,
				AlternateImage = ImageResource.SharedInstance().ABOUT_SELECTED,
				ImagePosition = NSCellImagePosition.ImageLeft,
				ImageScale = NSImageScale.ProportionallyDown,
				Bordered = false,
				AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "About".ForKey(),
					(fontSize - 4),
					NSColor.White,
					NSTextAlignment.Left),
				AttributedAlternateTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(" " + "About".ForKey(),
					(fontSize - 4),
					NSColor.FromCGColor(PERConstants.sharedObject().HOME_SCREEN_TEXT_SELECTION_COLOR),
					NSTextAlignment.Left)
			};
			if (aboutBtnTrackingArea != null) aboutBtn.RemoveTrackingArea(aboutBtnTrackingArea);
			aboutBtnTrackingArea = new NSTrackingArea(aboutBtn.Bounds, (NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveAlways), this, null);
			aboutBtn.AddTrackingArea(aboutBtnTrackingArea);
			aboutBtn.SetButtonType(NSButtonType.Toggle);
			aboutBtn.Activated -= AboutBtn_Activated;
			aboutBtn.Activated += AboutBtn_Activated;
		}

		/// <summary>
		/// Mirrors loadHelpSubview: record the view kind, detach the other view and its
		/// constraints, then attach and constrain this one.
		/// </summary>
		public void loadRecentFilesSubview()
		{
			_currentVisibleView = HOME_SCREEN_VISIBLE_VIEW_OPTIONS.RECENT_FILE_VIEW;
			if (bottomContentView.Subviews.Contains(helpView)) 
			{
				bottomContentView.RemoveConstraints(_helpSubviewConstraint);
				helpView.RemoveFromSuperview();
			}
			// The view comes from a shared controller, so the same instance is reused each time
			// this runs.
			_recentFilesCollectionView = PERRecentFileBrowserController.sharedObject().View;
			bottomContentView.AddSubview(_recentFilesCollectionView);
			_recentFilesCollectionView.TranslatesAutoresizingMaskIntoConstraints = false;
			// Top, leading and trailing are pinned to bottomContentView. The height is fixed at
			// 340 instead, through a constraint with no second item, multiplier 0 and constant
			// 340.
			_recentFilesSubviewConstraint = new NSLayoutConstraint[] 
			{
				NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Trailing, 1, 0),
				NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, bottomContentView, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(_recentFilesCollectionView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 0, 340)
			};
			bottomContentView.AddConstraints(_recentFilesSubviewConstraint);
		}

		/// <summary>
		/// Each outlet is disposed and nulled only if it is set, so a second call finds nothing
		/// left to release.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (aboutBtn != null)
			{
				aboutBtn.Dispose();
				aboutBtn = null;
			}
			if (bottomContentView != null)
			{
				bottomContentView.Dispose();
				bottomContentView = null;
			}
			if (checkForUpdatesBtn != null)
			{
				checkForUpdatesBtn.Dispose();
				checkForUpdatesBtn = null;
			}
			if (helpBtn != null)
			{
				helpBtn.Dispose();
				helpBtn = null;
			}
			if (helpTabBtn != null)
			{
				helpTabBtn.Dispose();
				helpTabBtn = null;
			}
			if (helpView != null)
			{
				helpView.Dispose();
				helpView = null;
			}
			if (homePageBtn != null)
			{
				homePageBtn.Dispose();
				homePageBtn = null;
			}
			if (openBtn != null)
			{
				openBtn.Dispose();
				openBtn = null;
			}
			if (openTabBtn != null)
			{
				openTabBtn.Dispose();
				openTabBtn = null;
			}
			if (optionsBtn != null)
			{
				optionsBtn.Dispose();
				optionsBtn = null;
			}
			if (photoEraserTitle != null)
			{
				photoEraserTitle.Dispose();
				photoEraserTitle = null;
			}
			if (recentFileBtn != null)
			{
				recentFileBtn.Dispose();
				recentFileBtn = null;
			}
			if (recentTabBtn != null)
			{
				recentTabBtn.Dispose();
				recentTabBtn = null;
			}
			if (tutorialsTabBtn != null)
			{
				tutorialsTabBtn.Dispose();
				tutorialsTabBtn = null;
			}
		}
    }
}
