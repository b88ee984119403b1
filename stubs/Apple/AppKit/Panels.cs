// Stand-in for Apple's AppKit NSSavePanel, NSOpenPanel, NSAlert and NSWorkspace. Nobody is here to answer a
// panel or an alert: each run prints one line and takes the next answer that a caller queued on the stand-in
// (QueueAnswer, the part a test or an example plays for the user), else answers Cancel. NSWorkspace prints
// what it would open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSSavePanel
	{
		static readonly Queue<string> answers = new Queue<string> ();

		public static NSSavePanel SavePanel => new NSSavePanel ();

		public string[] AllowedFileTypes { get; set; }
		public bool CanSelectHiddenExtension { get; set; }
		public bool CanCreateDirectories { get; set; }
		public NSUrl DirectoryUrl { get; set; }
		public string NameFieldStringValue { get; set; } = "";
		public NSUrl Url { get; protected set; }

		/// <summary>Stand-in only: the next save panel answers Save with this path (a relative path or a bare
		/// name is taken in the panel's directory, "" takes the suggested name, a missing allowed extension is
		/// added as AppKit does); null answers Cancel.</summary>
		public static void QueueAnswer (string path)
		{
			lock (answers)
				answers.Enqueue (path);
		}

		public virtual nint RunModal ()
		{
			Console.WriteLine ("save panel");
			var path = Next (answers);
			if (path == null)
				return 0;
			path = Path.Combine (DirectoryUrl?.Path ?? Directory.GetCurrentDirectory (), path == "" ? NameFieldStringValue : path);
			var ext = Path.GetExtension (path).TrimStart ('.');
			if (AllowedFileTypes?.Length > 0 && !AllowedFileTypes.Contains (ext, StringComparer.OrdinalIgnoreCase))
				path += "." + AllowedFileTypes [0];
			Url = NSUrl.FromFilename (Path.GetFullPath (path));
			return 1;
		}

		internal static T Next<T> (Queue<T> queue)
		{
			lock (queue)
				return queue.Count > 0 ? queue.Dequeue () : default;
		}
	}

	public partial class NSOpenPanel
	{
		static readonly Queue<string[]> answers = new Queue<string[]> ();

		public static NSOpenPanel OpenPanel => new NSOpenPanel ();

		public bool CanChooseFiles { get; set; } = true;
		public bool CanChooseDirectories { get; set; }
		public NSUrl[] Urls { get; private set; } = new NSUrl[0];

		/// <summary>Stand-in only: the next open panel answers Open with these paths; none answers Cancel.</summary>
		public static void QueueAnswer (params string[] paths)
		{
			lock (answers)
				answers.Enqueue (paths);
		}

		public override nint RunModal ()
		{
			Console.WriteLine ("open panel");
			var paths = Next (answers);
			if (paths == null || paths.Length == 0)
				return 0;
			Urls = paths.Select (p => NSUrl.FromFilename (Path.GetFullPath (p))).ToArray ();
			Url = Urls [0];
			return 1;
		}
	}

	public enum NSAlertStyle : ulong { Warning, Informational, Critical }

	public enum NSAlertButtonReturn : long { First = 1000, Second = 1001, Third = 1002 }

	public partial class NSAlert
	{
		static readonly Queue<nint> answers = new Queue<nint> ();
		readonly List<string> buttonTitles = new List<string> ();

		public string MessageText { get; set; } = "";
		public string InformativeText { get; set; } = "";
		public NSAlertStyle AlertStyle { get; set; }

		/// <summary>Stand-in only: the next alert shown (RunModal or BeginSheet) answers this button return
		/// (1000 for the first button added, 1001 for the second, ...).</summary>
		public static void QueueAnswer (nint buttonReturn)
		{
			lock (answers)
				answers.Enqueue (buttonReturn);
		}

		public NSButton AddButton (string title)
		{
			buttonTitles.Add (title);
			return new NSButton { Title = title };
		}

		public nint RunModal ()
		{
			Console.WriteLine ("alert: " + MessageText);
			lock (answers)
				if (answers.Count > 0)
					return answers.Dequeue ();
			// Unanswered: the button titled Cancel, else the first (an alert without Cancel can only be acknowledged).
			return 1000 + Math.Max (0, buttonTitles.FindIndex (t => string.Equals (t, "Cancel", StringComparison.OrdinalIgnoreCase)));
		}

		// The sheet's answer goes to nobody; it is taken all the same so that queued answers stay in order.
		public void BeginSheet (NSWindow window) => RunModal ();
	}

	[Flags]
	public enum NSWorkspaceLaunchOptions : ulong { Async = 0x10000, Default = 0x30000 }

	public partial class NSWorkspace
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace ();

		public bool OpenUrl (NSUrl url)
		{
			Console.WriteLine ("open url: " + url.AbsoluteString);
			return true;
		}

		// Stands for the Finder's generic document icon.
		public NSImage IconForFile (string fullPath) => new NSImage (new CGSize (32, 32));

		// No other application is here to start: each prints what it would launch and reports that nothing was.
		public bool LaunchApp (string bundleIdentifier, NSWorkspaceLaunchOptions options, NSAppleEventDescriptor descriptor, IntPtr identifier)
		{
			Console.WriteLine ("launch application: " + bundleIdentifier);
			return false;
		}

		public bool LaunchApplication (NSUrl url, NSWorkspaceLaunchOptions options, NSDictionary configuration, NSError error)
		{
			Console.WriteLine ("launch application: " + url.Path);
			return false;
		}
	}
}
