// Stand-in for Apple's AppKit NSWindowController and NSViewController: each loads its nib (with itself as
// File's Owner) the first time its Window or View is asked for, as AppKit does.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSWindowController
	{
		readonly string windowNibName;
		NSWindow window;
		bool loaded;

		public NSWindowController (IntPtr handle) : base (handle) { }
		public NSWindowController (NSCoder coder) : base (coder) { }
		public NSWindowController (string windowNibName) { this.windowNibName = windowNibName; }

		public virtual NSWindow Window {
			get {
				if (!loaded && windowNibName != null) {
					loaded = true;
					NibLoader.Load (windowNibName, this);
					WindowDidLoad ();
				}
				return window;
			}
			set => window = value;
		}

		public virtual void WindowDidLoad () { }

		public virtual void ShowWindow (NSObject sender) => Window?.MakeKeyAndOrderFront (sender);

		public virtual void Close () => window?.Close ();
	}

	public partial class NSViewController
	{
		readonly string nibName;
		NSView view;
		bool loading;

		public NSViewController () { }
		public NSViewController (IntPtr handle) : base (handle) { }
		public NSViewController (NSCoder coder) : base (coder) { }
		/// <summary>
		/// The bundle is ignored here; AppKit looks the nib up in it, or in the main bundle when it
		/// is null.
		/// </summary>
		public NSViewController (string nibNameOrNull, NSBundle nibBundleOrNull) { nibName = nibNameOrNull; }

		public virtual NSView View {
			get {
				if (view == null && !loading) {
					loading = true;
					LoadView ();
					ViewDidLoad ();
				}
				return view;
			}
			set => view = value;
		}

		public virtual void LoadView () => NibLoader.Load (nibName ?? throw new InvalidOperationException ($"-[{GetType ().Name} loadView] has no nib name to load"), this);

		public virtual void ViewDidLoad () { }
	}
}
