// Stand-in for Apple's AppKit NSApplication: launches from the main nib and runs the stand-in main loop
// (NSRunLoop.Main) until Terminate or until nothing is left to run; modal sessions run the same loop.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
	public enum NSApplicationTerminateReply : ulong { Cancel, Now, Later }

	public partial class NSApplicationDelegate
	{
		public virtual void DidFinishLaunching (NSNotification notification) { }
		public virtual bool ApplicationShouldHandleReopen (NSApplication sender, bool hasVisibleWindows) => true;
		public virtual NSApplicationTerminateReply ApplicationShouldTerminate (NSApplication sender) => NSApplicationTerminateReply.Now;
	}

	public partial class NSApplication
	{
		const int ModalStop = -1000, ModalAbort = -1001;

		static NSApplication sharedApplication;
		// visible windows, front last
		readonly List<NSWindow> visibleWindows = new List<NSWindow> ();
		readonly Stack<nint?> modalCodes = new Stack<nint?> ();
		int loops;
		bool terminated;

		public static NSApplication SharedApplication => sharedApplication ??= new NSApplication ();

		public NSApplicationDelegate Delegate { get; set; }
		public NSMenu MainMenu { get; set; }
		public NSWindow KeyWindow { get; internal set; }
		public NSWindow MainWindow { get; internal set; }

		public static void Init () => _ = SharedApplication;

		// Loads the nib that Info.plist names (NSMainNibFile) with the application as File's Owner, tells
		// the delegate that launching finished, then runs the main loop.
		public static void Main (string[] args)
		{
			var app = SharedApplication;
			var nib = NSBundle.MainBundle.InfoDictionary.ObjectForKey (new NSString ("NSMainNibFile"));
			if (nib != null)
				NibLoader.Load (nib.ToString (), app);
			app.Delegate?.DidFinishLaunching (new NSNotification ("NSApplicationDidFinishLaunchingNotification", app));
			app.RunLoop (() => false);
		}

		// Runs main-loop work until done() or Terminate (which ends every loop running), or until nothing is left to run.
		void RunLoop (Func<bool> done)
		{
			loops++;
			try {
				while (!terminated && !done () && NSRunLoop.Main.RunNext ()) { }
			} finally {
				if (--loops == 0)
					terminated = false;
			}
		}

		[Export ("terminate:")]
		public void Terminate (NSObject sender)
		{
			if (Delegate != null && Delegate.ApplicationShouldTerminate (this) != NSApplicationTerminateReply.Now)
				return;
			terminated = loops > 0;
		}

		// Shows the window and runs the main loop until StopModal. When nothing is left to run,
		// nobody is here to answer: the window is closed as a user would dismiss it, and the session ends.
		public nint RunModalForWindow (NSWindow theWindow)
		{
			theWindow.MakeKeyAndOrderFront (this);
			modalCodes.Push (null);
			try {
				RunLoop (() => modalCodes.Peek () != null);
				if (modalCodes.Peek () == null && !terminated && theWindow.IsVisible)
					theWindow.Close ();
				return modalCodes.Peek () ?? ModalAbort;
			} finally {
				modalCodes.Pop ();
			}
		}

		public void StopModal () => StopModalWithCode (ModalStop);

		public void StopModalWithCode (nint returnCode)
		{
			if (modalCodes.Count > 0) {
				modalCodes.Pop ();
				modalCodes.Push (returnCode);
			}
		}

		public void BeginSheet (NSWindow sheet, NSWindow docWindow) => sheet.OrderFront (this);

		// The caller orders the sheet out itself (Close); ending the session needs nothing more here.
		public void EndSheet (NSWindow sheet) { }

		internal void WindowShown (NSWindow window, bool makeKey)
		{
			visibleWindows.Remove (window);
			visibleWindows.Add (window);
			if (makeKey) {
				KeyWindow = window;
				if (window.CanBecomeMainWindow)
					MainWindow = window;
			}
		}

		internal void WindowHidden (NSWindow window)
		{
			visibleWindows.Remove (window);
			if (KeyWindow == window)
				KeyWindow = visibleWindows.LastOrDefault ();
			if (MainWindow == window)
				MainWindow = visibleWindows.LastOrDefault (w => w.CanBecomeMainWindow);
		}
	}
}
