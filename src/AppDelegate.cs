/*
 * Application delegate that shows a splash window at launch and replaces it with the main window
 * after a one-second background sleep. It also localizes the menu bar and routes menu actions to
 * the main window. Menu handlers, reopen and termination all reach the main window through
 * mainWindowController, which only the deferred launch operation sets. Save and Open Recent start
 * hidden, and the ShowMenuButtons notification then drives them by assigning its boolean object
 * straight to Hidden.
 */
using System;
using AppKit;
using Foundation;
using CoreFoundation;
using ObjCRuntime;
using System.Timers;

namespace PhotoEraser.Mac
{
	/// <summary>
	/// Register exposes the class to Objective-C under this name, so the nib can instantiate it and
	/// connect the outlets and the actions below by selector.
	/// </summary>
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		[Outlet]
		NSMenu menuBarButtonAbout { get; set; }

		[Outlet]
		NSMenuItem menuButtonAbout { get; set; }
		[Outlet]
		NSMenuItem menuButtonHome { get; set; }
		[Outlet]
		NSMenuItem menuButtonHomePage { get; set; }
		[Outlet]
		NSMenuItem menuButtonOpen { get; set; }
		[Outlet]
		NSMenuItem menuButtonOpenRecent { get; set; }
		[Outlet]
		NSMenuItem menuButtonQuit { get; set; }
		[Outlet]
		NSMenuItem menuButtonSave { get; set; }
		[Outlet]
		NSMenu menuButtonWindow { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonBringAllToFront { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonMinimize { get; set; }
		[Outlet]
		NSMenuItem subMenuButtonZoom { get; set; }

		[Action ("gotoAboutpageAction:")]
		void gotoAboutpageAction (NSObject sender)
		{
			PERAboutWindowController aboutWindow = new PERAboutWindowController ();
			// Runs a modal session for the about window; this call does not return until that
			// session is stopped, and other windows get no events meanwhile.
			NSApplication.SharedApplication.RunModalForWindow(aboutWindow.Window);
		}

		[Action ("gotoHomeAction:")]
		void gotoHomeAction (NSObject sender)
		{
			// Posting true hides Save and Open Recent through onShowMenuButtons; the next line
			// also sets that state directly, so it holds even if no observer is registered yet.
			NSNotificationCenter.DefaultCenter.PostNotificationName (new NSString("ShowMenuButtons"),NSObject.FromObject(true));
			menuButtonSave.Hidden = menuButtonOpenRecent.Hidden = true;
			mainWindowController.Window.MakeKeyAndOrderFront (this);
			mainWindowController.Window.loadHomeScreenView ();
		}

		[Action ("gotoHomepageAction:")]
		void gotoHomepageAction (NSObject sender)
		{
			NSWorkspace.SharedWorkspace.OpenUrl (PERConstants.sharedObject ().TELRANIX_URL);
		}

		[Action ("gotoOpen:")]
		void gotoOpen (NSObject sender)
		{
			mainWindowController.Window.openFile ();
		}

		[Action ("menuButtonOpenRecentAction:")]
		void menuButtonOpenRecentAction (NSObject sender)
		{
			// Same steps as gotoHomeAction, except that Hidden is not set directly and the
			// notification alone changes it.
			NSNotificationCenter.DefaultCenter.PostNotificationName (new NSString("ShowMenuButtons"),NSObject.FromObject(true));
			mainWindowController.Window.MakeKeyAndOrderFront (this);
			mainWindowController.Window.loadHomeScreenView ();
		}

		[Action ("menuButtonSaveAction:")]
		void menuButtonSaveAction (NSObject sender)
		{
			mainWindowController.Window.SaveFile ();
		}

		MainWindowController mainWindowController;
		/// <summary>
		/// Kept in a field so the deferred main-queue block can close the splash window.
		/// </summary>
		PERSplashWindowController splashWindowController;

		public AppDelegate ()
		{
		}

		public override void DidFinishLaunching (NSNotification notification)
		{
			splashWindowController = new PERSplashWindowController ();
			splashWindowController.ShowWindow (this);

		
			// The delay runs on a background queue, so the main thread keeps running the event
			// loop while it waits.
			NSOperationQueue backgroundQueue = new NSOperationQueue();

			NSBlockOperation showMainWindowOperation = NSBlockOperation.Create(delegate{
				// Window work is re-posted to the main queue because AppKit windows must be
				// handled on the main thread, and this outer block runs on the background queue.
				NSOperationQueue.MainQueue.AddOperation(delegate{
					splashWindowController.Window.Close();

					// mainWindowController stays null until this runs, about one second after
					// launch. Reopen or menu actions before then would dereference null; quitting
					// then has no unsaved work to ask about.
					mainWindowController = new MainWindowController ();

					mainWindowController.Window.Appearance = NSAppearance.GetAppearance (NSAppearance.NameVibrantDark);
					mainWindowController.Window.MakeKeyAndOrderFront (this);
				});
			});

			NSBlockOperation sleepOperation = NSBlockOperation.Create(delegate
				{
					NSThread.SleepFor(1);
				});

			// The dependency makes showMainWindowOperation wait for the one-second sleep; it is
			// set before either operation is enqueued, so the enqueue order below does not matter.
			showMainWindowOperation.AddDependency(sleepOperation);

			backgroundQueue.AddOperation(showMainWindowOperation);
			backgroundQueue.AddOperation(sleepOperation);

			// Menu item labels that need to be localized.
			menuButtonHome.Title =  "Home".ForKey();
			menuButtonOpen.Title = "Open".ForKey();
			menuButtonSave.Title = "Save".ForKey();
			menuButtonOpenRecent.Title = "Recent Files".ForKey();
			menuButtonQuit.Title = "Quit".ForKey();
			menuButtonHomePage.Title = "Homepage".ForKey();
			menuButtonAbout.Title = "About".ForKey();
			menuBarButtonAbout.Title = "About".ForKey();
			menuButtonWindow.Title = "Window".ForKey();
			subMenuButtonZoom.Title = "Zoom".ForKey();
			subMenuButtonMinimize.Title = "Minimize".ForKey();
			subMenuButtonBringAllToFront.Title = "Bring All to Front".ForKey();

			//Always hide the save and open recent menu items.  They unhide on load and go through notifications
			menuButtonSave.Hidden = menuButtonOpenRecent.Hidden = true;
			// Registered after the initial hide, so later ShowMenuButtons posts update both items,
			// with true hiding them and false showing them.
			NSNotificationCenter.DefaultCenter.AddObserver (new NSString("ShowMenuButtons"),onShowMenuButtons);
		}

		void onShowMenuButtons(NSNotification notification){
			// The notification object must be an NSNumber holding a boolean; posting any other
			// object makes this cast fail.
			menuButtonSave.Hidden = menuButtonOpenRecent.Hidden = (bool)((NSNumber)notification.Object);
		}

		public override bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows)
		{
			// A dock click with no visible windows brings the main window back; returning true
			// lets AppKit continue its default reopen handling.
			if (!hasVisibleWindows) {
				mainWindowController.Window.MakeKeyAndOrderFront (sender);
			}
			return true;
		}

		public override NSApplicationTerminateReply ApplicationShouldTerminate(NSApplication sender)
		{
			// Asks the main window whether unsaved image changes need saving; a cancelled or
			// failed save keeps the app running, while no changes or a successful save quit at
			// once.
			switch (mainWindowController?.Window.ShouldSaveModifiedImage()) {
			case MainWindow.ShouldSaveResult.CanceledSave:
			case MainWindow.ShouldSaveResult.FailedToSave:
				return NSApplicationTerminateReply.Cancel;
			case MainWindow.ShouldSaveResult.NoNeedToSave:
			case MainWindow.ShouldSaveResult.SuccefullySaved:
				return NSApplicationTerminateReply.Now;
			}

			// Any result not listed above, or no main window yet, lets the app quit.
			return NSApplicationTerminateReply.Now;
		}

		/// <summary>
		/// Disposes each menu outlet's managed wrapper and clears the property; the null checks
		/// skip outlets that were never connected or were already released.
		/// </summary>
		void ReleaseDesignerOutlets ()
		{
			if (menuButtonSave != null) {
				menuButtonSave.Dispose ();
				menuButtonSave = null;
			}

			if (menuButtonOpenRecent != null) {
				menuButtonOpenRecent.Dispose ();
				menuButtonOpenRecent = null;
			}

			if (menuBarButtonAbout != null) {
				menuBarButtonAbout.Dispose ();
				menuBarButtonAbout = null;
			}

			if (menuButtonAbout != null) {
				menuButtonAbout.Dispose ();
				menuButtonAbout = null;
			}

			if (menuButtonHome != null) {
				menuButtonHome.Dispose ();
				menuButtonHome = null;
			}

			if (menuButtonHomePage != null) {
				menuButtonHomePage.Dispose ();
				menuButtonHomePage = null;
			}

			if (menuButtonOpen != null) {
				menuButtonOpen.Dispose ();
				menuButtonOpen = null;
			}

			if (menuButtonQuit != null) {
				menuButtonQuit.Dispose ();
				menuButtonQuit = null;
			}

			if (menuButtonWindow != null) {
				menuButtonWindow.Dispose ();
				menuButtonWindow = null;
			}

			if (subMenuButtonBringAllToFront != null) {
				subMenuButtonBringAllToFront.Dispose ();
				subMenuButtonBringAllToFront = null;
			}

			if (subMenuButtonMinimize != null) {
				subMenuButtonMinimize.Dispose ();
				subMenuButtonMinimize = null;
			}

			if (subMenuButtonZoom != null) {
				subMenuButtonZoom.Dispose ();
				subMenuButtonZoom = null;
			}
		}
	}
}
