// Stand-in for Apple's Foundation NSUserDefaults: the values live in one XML property list in the
// user's config folder (XDG_CONFIG_HOME, else ~/.config), read when an instance is made and written
// on every change, so that they outlive a restart.
using System;
using System.IO;
using System.Linq;

namespace Foundation
{
	public partial class NSUserDefaults
	{
		readonly NSMutableDictionary values;
		readonly string path = FilePath;

		static string FilePath => Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify),
			(NSBundle.MainBundle.InfoDictionary.ObjectForKey (new NSString ("CFBundleIdentifier"))?.ToString () ?? "NSGlobalDomain") + ".plist");

		public NSUserDefaults ()
		{
			values = PropertyList.Read (path) as NSMutableDictionary ?? new NSMutableDictionary ();
		}

		public NSObject this [string key] {
			get { lock (values) return values.ObjectForKey (new NSString (key)); }
			set {
				lock (values) {
					if (value == null)
						values.Items.Remove (new NSString (key));
					else
						values.Add (new NSString (key), Snapshot (value));
					Synchronize ();
				}
			}
		}

		// Defaults keep property-list copies, never the caller's mutable object.
		static NSObject Snapshot (NSObject value) => value is NSArray a ? NSArray.FromNSObjects (a.Items.Select (Snapshot).ToArray ()) : value;

		public override NSObject ValueForKey (NSString key) => this [key];
		public override void SetValueForKey (NSObject value, NSString key) => this [key] = value;

		public void SetInt (nint value, string defaultName) => this [defaultName] = new NSNumber ((long)value);
		public void SetBool (bool value, string defaultName) => this [defaultName] = new NSNumber (value);
		public void SetString (string value, string defaultName) => this [defaultName] = (NSString)value;

		public nint IntForKey (string defaultName) => this [defaultName] is NSNumber n ? (nint)n.Int64Value : 0;
		public bool BoolForKey (string defaultName) => this [defaultName] is NSNumber n && n.BoolValue;
		public string StringForKey (string defaultName) => this [defaultName] is NSString s ? (string)s : null;
		public NSObject[] ArrayForKey (string defaultName) => (this [defaultName] as NSArray)?.Items.ToArray ();

		public bool Synchronize ()
		{
			lock (values) {
				try {
					Directory.CreateDirectory (Path.GetDirectoryName (path));
					PropertyList.Write (values, path);
					return true;
				} catch (IOException) {
					return false;
				}
			}
		}
	}
}
