// Stand-in for Apple's Foundation file classes: NSUrl, NSData, NSFileManager and NSBundle on the real
// file system; the bundle is the program's folder with its Resources/ folder beside it.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Foundation
{
	public enum NSSearchPathDirectory : ulong { ApplicationSupportDirectory = 14 }

	[Flags]
	public enum NSSearchPathDomain : ulong { UserDomainMask = 1 }

	public partial class NSError
	{
		public NSError () { }
	}

	public partial class NSUrl
	{
		readonly string scheme; // "file", "http", ...; null for a bare path
		readonly string path;   // unescaped; a directory ends with '/'
		readonly string text;   // the whole address, for URLs that are not file URLs

		NSUrl (string scheme, string path) { this.scheme = scheme; this.path = path; }

		// URLWithString: a bare path stays a path-only URL; a file, http or other address keeps its scheme.
		public NSUrl (string urlString)
		{
			var m = Regex.Match (urlString, "^([A-Za-z][A-Za-z0-9+.-]*):(.*)$");
			if (!m.Success)
				path = Uri.UnescapeDataString (urlString);
			else if ((scheme = m.Groups[1].Value.ToLowerInvariant ()) == "file")
				path = Uri.UnescapeDataString (Regex.Replace (m.Groups[2].Value, "^//[^/]*", ""));
			else {
				text = urlString;
				path = Uri.TryCreate (urlString, UriKind.Absolute, out var u) ? Uri.UnescapeDataString (u.AbsolutePath) : "";
			}
		}

		// initFileURLWithPath:isDirectory:
		public NSUrl (string path, bool isDir) : this ("file", System.IO.Path.GetFullPath (path).TrimEnd ('/') + (isDir ? "/" : "")) { }

		public static NSUrl FromFilename (string url) => new NSUrl (url, Directory.Exists (url));

		public string Path => path.Length > 1 ? path.TrimEnd ('/') : path;
		public string RelativePath => Path;
		internal bool IsFileUrl => scheme == "file";
		public string AbsoluteString => text ?? (scheme == null ? "" : scheme + "://") + Escape (path);
		public string LastPathComponent => Path == "/" ? "/" : System.IO.Path.GetFileName (Path);
		public string PathExtension => LastPathComponent.LastIndexOf ('.') > 0 ? System.IO.Path.GetExtension (LastPathComponent).Substring (1) : "";

		public NSUrl RemovePathExtension () => new NSUrl (scheme, PathExtension.Length == 0 ? path : Path.Substring (0, Path.Length - PathExtension.Length - 1));
		public NSUrl AppendPathExtension (string extension) => new NSUrl (scheme, Path + "." + extension);
		public NSUrl RemoveLastPathComponent () => new NSUrl (scheme, Path == "/" ? "/" : new NSString (Path).DeleteLastPathComponent () + "/");

		static string Escape (string s) => new NSString (s).CreateStringByAddingPercentEscapes (NSStringEncoding.UTF8).ToString ().Replace ("?", "%3F").Replace ("#", "%23");

		public override string ToString () => AbsoluteString;
		public override bool IsEqual (NSObject anObject) => anObject is NSUrl u && u.AbsoluteString == AbsoluteString;
		public override int GetHashCode () => AbsoluteString.GetHashCode ();
	}

	public partial class NSData
	{
		internal byte[] Bytes = Array.Empty<byte> ();

		public nuint Length => (nuint)Bytes.Length;

		public byte[] ToArray () => (byte[])Bytes.Clone ();

		public static NSData FromArray (byte[] buffer) => new NSData { Bytes = (byte[])buffer.Clone () };

		public static NSData FromFile (string path)
		{
			try {
				return FromArray (File.ReadAllBytes (path));
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				return null;
			}
		}

		/// <summary>
		/// Only file URLs and bare absolute paths are read; an http or other URL gives null, where
		/// Apple would fetch it.
		/// </summary>
		public static NSData FromUrl (NSUrl url) => url.IsFileUrl || url.AbsoluteString.StartsWith ("/") ? FromFile (url.Path) : null;

		public bool Save (NSUrl url, bool atomically, out NSError error)
		{
			error = null;
			try {
				var tmp = atomically ? url.Path + ".tmp" : url.Path;
				File.WriteAllBytes (tmp, Bytes);
				if (atomically)
					File.Move (tmp, url.Path, true);
				return true;
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				// The error has no domain, code or message, unlike Apple's.
				error = new NSError ();
				return false;
			}
		}
	}

	public partial class NSMutableData
	{
		public void AppendBytes (byte[] bytes) => Bytes = Bytes.Concat (bytes).ToArray ();
	}

	public partial class NSFileAttributes
	{
		public ulong? Size { get; set; }
	}

	public partial class NSFileManager
	{
		public static NSFileManager DefaultManager { get; } = new NSFileManager ();

		public bool FileExists (string path) => File.Exists (path) || Directory.Exists (path);

		/// <summary>
		/// attributes is ignored, where Apple applies them to the new folder.
		/// </summary>
		public bool CreateDirectory (string path, bool createIntermediates, NSFileAttributes attributes)
		{
			if (!createIntermediates && (Directory.Exists (path) || !Directory.Exists (System.IO.Path.GetDirectoryName (path))))
				return false;
			try {
				Directory.CreateDirectory (path);
				return true;
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				return false;
			}
		}

		/// <summary>
		/// Only Size is filled in; Apple also gives type, dates, owner and permissions.
		/// </summary>
		public NSFileAttributes GetAttributes (string path)
			=> File.Exists (path) ? new NSFileAttributes { Size = (ulong)new FileInfo (path).Length } : Directory.Exists (path) ? new NSFileAttributes { Size = 0 } : null;

		// Application Support is the user's data folder here (XDG_DATA_HOME, else ~/.local/share).
		public NSUrl[] GetUrls (NSSearchPathDirectory directory, NSSearchPathDomain domains)
			=> new[] { new NSUrl (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), true) };
	}

	public partial class NSBundle
	{
		NSDictionary infoDictionary;

		public static NSBundle MainBundle { get; } = new NSBundle ();

		public string BundlePath => AppContext.BaseDirectory.TrimEnd ('/');
		public string ResourcePath => System.IO.Path.Combine (AppContext.BaseDirectory, "Resources");
		public NSDictionary InfoDictionary => infoDictionary ??= new NSDictionary (System.IO.Path.Combine (ResourcePath, "Info.plist"));

		// No Localizable.strings ships, so every key stands for itself.
		public string LocalizedString (string key, string comment) => key;
	}
}
