/*
 * Keeps security-scoped bookmarks for files and folders in user defaults, but only when
 * PERConstants reports a Mac App Store build; otherwise every method returns early. "bookmarkURLs"
 * maps a path to its bookmark data, and "folderBrowsePaths" lists the folders already granted. The
 * shared instance resolves every stored bookmark once at startup so access is open again. Saving a
 * folder replaces any stored folders and bookmarks nested inside it, and isInFolder drives every
 * containment check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	public class BookmarkManager
	{
		private static BookmarkManager _sharedInstance;
		private NSMutableDictionary _bookmarkURLs = new NSMutableDictionary();
		public string[] supportedFileExtensions = new string[] {"png","jpeg","jpg","gif","tif","tiff","ico","bmp"};
		
		public BookmarkManager ()
		{
			if (!PERConstants.sharedObject ().macAppStore) {
				return;
			}
			var bmURLs = (NSDictionary)NSUserDefaults.StandardUserDefaults.ValueForKey (new NSString("bookmarkURLs"));

			if (bmURLs != null) {
				_bookmarkURLs = new NSMutableDictionary (bmURLs);
			}

			// The resolved URL is discarded because only the side effect of starting access is
			// needed here.
			foreach (NSString key in _bookmarkURLs.Keys) {
				getBookmarkURLWithPath (key);
			}


		}

		public static BookmarkManager sharedInstance()
		{
			if (_sharedInstance == null) {
				_sharedInstance = new BookmarkManager ();
			}
			return _sharedInstance;
		}

		private NSUrl getBookmarkURLWithPath(NSString path)
		{
			if (!PERConstants.sharedObject ().macAppStore) {
				return null;
			}

			var isStale = false;
			var error = new NSError ();

			var bookmarkUrl = NSUrl.FromBookmarkData ((NSData)_bookmarkURLs.ObjectForKey (path), NSUrlBookmarkResolutionOptions.WithSecurityScope, null, out isStale, out error);

			// A bookmark that resolves but cannot start access is treated the same as one that
			// failed to resolve.
			if (bookmarkUrl != null && !bookmarkUrl.StartAccessingSecurityScopedResource()) {
				bookmarkUrl = null;
			}

			return bookmarkUrl;
		}

		private void removeAllBookmarks()
		{
			var ud = NSUserDefaults.StandardUserDefaults;
			ud.RemoveObject ("bookmarkURLs");
			ud.RemoveObject ("folderBrowsePaths");

			ud.Synchronize ();
		}

		public void saveBookmarkWithURL(NSUrl fileURL)
		{
			if (!PERConstants.sharedObject ().macAppStore) {
				return;
			}

			var isDirectory = false;
			var fileExists = NSFileManager.DefaultManager.FileExists (fileURL.Path, ref isDirectory);

			var existingPath = false;
			var userDefaults = NSUserDefaults.StandardUserDefaults;
			var folderBrowsePaths = (NSObject[])userDefaults.ArrayForKey ("folderBrowsePaths");

			if (folderBrowsePaths != null) {
				foreach (NSString path in folderBrowsePaths) {
					// A file or folder inside an already granted folder is not stored again,
					// because the parent's access covers it.
					if (isInFolder (fileURL.Path, path.ToString ())) {
						existingPath = true;
						break;
					}
				}
			}

			if (fileExists && !existingPath) {

				var keysToDelete = new NSMutableSet ();

				if (isDirectory) {
					NSMutableSet newPaths = null;

					if (folderBrowsePaths == null) {
						newPaths = new NSMutableSet ();
					} else {
						newPaths = new NSMutableSet (folderBrowsePaths);
					}

					// The new folder supersedes the folders nested inside it. For example, with
					// "/a/b" stored and "/a" saved, "/a/b" is removed and "/a" is added.
					foreach (NSString _pathKey in newPaths) {
						if (isInFolder (_pathKey.ToString (), fileURL.Path)) {
							keysToDelete.Add (_pathKey);
						}
					}

					foreach (NSString keyToDeleteInBookmarkURL in keysToDelete) {
						newPaths.Remove (keyToDeleteInBookmarkURL);
					}

					newPaths.Add (new NSString (fileURL.Path));
					var pathsArray = NSArray.FromNSObjects (newPaths.ToArray<NSString>());
					userDefaults.SetValueForKey (pathsArray, new NSString ("folderBrowsePaths"));
					userDefaults.Synchronize ();

					// The same keysToDelete set collects the nested bookmark keys, so the
					// bookmarks of the removed folders are dropped with them.
					foreach (NSString key in _bookmarkURLs.Keys) {
						if (isInFolder (key.ToString (), fileURL.Path)) {
							keysToDelete.Add (key);
						}
					}

					foreach (NSString key in keysToDelete) {
						_bookmarkURLs.Remove (key);
					}
				}

				NSData bookMarkURL = null;
				NSError bmCreateError = null;

				var keysToInclude = new string[0];

				try {
					bookMarkURL = fileURL.CreateBookmarkData (NSUrlBookmarkCreationOptions.WithSecurityScope, keysToInclude, null,out bmCreateError);
				} catch (Exception) {
				}

				if (bmCreateError==null) {
					// The bookmark is added under the file's path, and the whole dictionary is
					// then written back to user defaults.
					_bookmarkURLs.SetValueForKey (bookMarkURL, new NSString (fileURL.Path));
					userDefaults.SetValueForKey (_bookmarkURLs, new NSString ("bookmarkURLs"));
					userDefaults.Synchronize ();	
				}
				
			}
		}

		// A path is in a folder when the folder is the path itself or one of its parent folders,
		// compared by whole path components.
		static bool isInFolder (string path, string folder)
		{
			return (path + "/").StartsWith (folder.TrimEnd ('/') + "/", StringComparison.Ordinal);
		}

		public bool shouldOpenBottomPanelWithFilePath(string filePath)
		{
			if (!PERConstants.sharedObject ().macAppStore) {
				return true;
			}

			var path = new NSString (filePath);
			foreach (NSString key in _bookmarkURLs.Keys) {
				// The check uses the file's parent folder. "/a/b/c.png" becomes "/a/b", which lies
				// in a key "/a" because "/a/b/" starts with "/a/".
				if (isInFolder (path.DeleteLastPathComponent ().ToString (), key.ToString ())) {
					return true;
				}
			}
			return false;
		}

		public NSUrl imageURLWithFolderURL(NSUrl folderURL)
		{
			var folderUrlPath = new NSString (folderURL.Path);

			var error = new NSError ();
			var urlContents = NSFileManager.DefaultManager.GetDirectoryContent (folderURL.Path, out error);

			if (urlContents == null) {
				return null;
			}

			// Sorting the names makes the returned image the first match in name order.
			Array.Sort (urlContents, (x, y) => string.Compare (x, y));

			foreach (string url in urlContents) {
				var currentPath = folderUrlPath.AppendPathComponent (new NSString (url));

				var currentPathIsDir = false;
				if (NSFileManager.DefaultManager.FileExists (currentPath, ref currentPathIsDir)) {
					if (!currentPathIsDir) {
						// Lowercasing the extension lets "PNG" and "png" both match the list.
						var pathExtension = currentPath.PathExtension.ToString().ToLower ();
						foreach (var _extension in supportedFileExtensions) {
							if (pathExtension.Equals (_extension)) {
								return NSUrl.FromFilename (currentPath);
							}
						}
					}
				}
			}
			return null;
		}

	}

}
