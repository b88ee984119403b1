/*
 * Drives a folder browser that lists a folder's image files as models, hands them to the view's
 * array controller, and keeps the path field, navigation buttons and favorites pop-up in step.
 * Back history is a list whose last entry is the folder on screen; going back moves that entry to
 * the forward list. A key-value observer on selectionIndexes passes each single selection to the
 * main window and keeps the models' selected flags matching what it accepted. Static last-path
 * fields carry a chosen file across listings so it is selected again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac {
	[Register("FileBrowserViewController")]
	public partial class FileBrowserViewController : NSViewController
	{
		#region Private Variables
		/// <summary>
		/// Posting a notification with this name makes every instance list its current folder
		/// again.
		/// </summary>
		public static NSString Refresh = new NSString ("FileBrowserViewControllerRefresh");
		
		private string _folderPath;

		/// <summary>
		/// Static, so shared by all instances: the escaped URL saved by setLastSelectedImagePath,
		/// and the URL of the last model marked selected.
		/// </summary>
		private static string _lastFilePath = NSString.Empty;
		private static string _lastSelectedFilePath = NSString.Empty;

		private NSMutableArray _fileArray = new NSMutableArray();

		/// <summary>
		/// The last entry of navigationBackList is the folder on screen; a single entry means there
		/// is nowhere to go back to.
		/// </summary>
		List<string> navigationBackList = new List<string>();
		List<string> navigationForwardList = new List<string>();
		#endregion

		#region Constructors		
		// Called when created from unmanaged code
		public FileBrowserViewController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public FileBrowserViewController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}
		
		// Call to load from the XIB/NIB file
		public FileBrowserViewController () : base ("FileBrowserView", NSBundle.MainBundle)
		{
			Initialize ();
		}
		// Shared initialization code
		void Initialize ()
		{
			// Registered in Initialize so every constructor subscribes; the handler relists
			// _folderPath, which must already be set.
			NSNotificationCenter.DefaultCenter.AddObserver(Refresh, new Action<NSNotification>(n => {
				RefreshFilesList();
			}));
		}

		public override void AwakeFromNib() {
			base.AwakeFromNib();

			pathLabel.Editable = true;
			pathLabel.FocusRingType = NSFocusRingType.None;

			fileOpenButton.Activated += fileOpenPressed;
			fileOpenButton.ShowsBorderOnlyWhileMouseInside = true;

			fileBackButton.Activated += fileBackPressed;
			fileBackButton.ShowsBorderOnlyWhileMouseInside = true;

			fileForwardButton.Activated += fileForwardPressed;
			fileForwardButton.ShowsBorderOnlyWhileMouseInside = true;

			fileUpButton.Activated += fileUpPressed;
			fileUpButton.ShowsBorderOnlyWhileMouseInside = true;

			folderRefreshButton.Activated += fileRefreshPressed;
			folderRefreshButton.ShowsBorderOnlyWhileMouseInside = true;
			
			addToFavButton.Activated += addToFavoriteButtonPressed;
			addToFavButton.ShowsBorderOnlyWhileMouseInside = true;
			
			favoriteListButton.SetTitle ("");
			initializeFavoriteListMenu ();

			// Both start disabled because no history exists yet; updateButtons enables them later.
			fileBackButton.Enabled = false;
			fileForwardButton.Enabled = false;

			// Routes every selection change, with old and new values, to ObserveValue; the view
			// and its array controller must already be loaded.
			View.fileArrayController.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.Old | NSKeyValueObservingOptions.New, IntPtr.Zero);
		}
		#endregion

		#region Computed Properties
		[Export("fileArray")]
		public NSArray fileArray {
			get {
				return _fileArray;
			}
		}

		public string FolderPath {
			get {
				return _folderPath;
			}

			set {
				_folderPath = value;
				// Assigning this property records a history step, whereas writing _folderPath
				// directly does not.
				navigationBackList.Add (_folderPath);
			}
		}

		//new strongly typed view accessor
		public new FileBrowserView View {
			get {
				return (FileBrowserView)base.View;
			}
		}
		#endregion

		#region Private Methods
		[Export("addObject:")]
		public void addObject(FileBrowserModel fileObject) {
			this.WillChangeValue ("fileArray");
			_fileArray.Add (fileObject);
			this.DidChangeValue ("fileArray");
		}

		[Export("RemoveAllObjects")]
		public void removeAllObjects() {
			this.WillChangeValue ("fileArray");
			_fileArray.RemoveAllObjects ();
			this.DidChangeValue ("fileArray");
		}

		public void RefreshFilesList ()
		{
			// Relists the current folder without touching history, keeping a single selection by
			// its index.
			showFilesForPath (_folderPath);
		}

		void initializeFavoriteListMenu()
		{
			NSArray favoriteFiles = PERSettings.SharedInstance.FavoriteFilePathsArray;
			for (nuint i = 0; i < favoriteFiles.Count; i++) {
				NSString favoriteFile = favoriteFiles.GetItem<NSString> (i);
				addPathToFavoriteList(favoriteFile.ToString());
			}
		}

		void addPathToFavoriteList(string filePath)
		{
			// The item's title is the folder path itself; choosing it lists that folder without
			// adding a history step.
			NSMenuItem item = new NSMenuItem (filePath);
			item.Activated += delegate(object menuSender, EventArgs menuArgs) {
				NSMenuItem senderItem = (NSMenuItem) menuSender;
				showFilesForPath(senderItem.Title);
			};
			favoriteListButton.Menu.AddItem (item);
		}

		private void updateButtons(string folderPath)
		{
			// Back list [A, B] enables Back and [A] disables it; Up is disabled only for the exact
			// string "/".
			if (navigationBackList.Count == 1) {
				fileBackButton.Enabled = false;
			} else {
				fileBackButton.Enabled = true;
			}
			
			if (navigationForwardList.Count == 0) {
				fileForwardButton.Enabled = false;
			} else {
				fileForwardButton.Enabled = true;
			}
			
			
			if (folderPath == "/") {
				fileUpButton.Enabled = false;
			} else {
				fileUpButton.Enabled = true;
			}
		}

		void addToFavoriteButtonPressed(object sender, EventArgs e)
		{
			// The state has already toggled when this runs: On adds the current path to the menu
			// and settings, Off removes the menu item titled with that path.
			if (addToFavButton.State == NSCellStateValue.On)
				{
				addPathToFavoriteList(pathLabel.StringValue);
				PERSettings.SharedInstance.addFavoritePath(pathLabel.StringValue);
			} else {
				NSMenuItem item = favoriteListButton.Menu.ItemWithTitle(pathLabel.StringValue);
				favoriteListButton.Menu.RemoveItem(item);
				PERSettings.SharedInstance.removeFavoritePath(pathLabel.StringValue);
			}
		}

		void fileRefreshPressed (object sender, EventArgs e)
		{
			string pathString = pathLabel.StringValue;
			// A typed path that does not exist lists the current folder again, which puts it back.
			showFilesForPath (Directory.Exists (pathString) ? pathString : _folderPath);
		}
		
		void fileBackPressed (object sender, EventArgs e)
		{
			// With back [A, B] and forward [], this leaves back [A] and forward [B], lists A, and
			// disables Back since one entry remains.
			string currentFolder = navigationBackList.Last();
			navigationBackList.RemoveAt(navigationBackList.Count - 1);
			navigationForwardList.Add(currentFolder);

			updateButtons(navigationBackList.Last());
			showFilesForPath(navigationBackList.Last());
		}

		void fileForwardPressed (object sender, EventArgs e)
		{
			// Reverses one back step: back [A] and forward [B] become back [A, B] and forward [],
			// and B is listed.
			string nextFolder = navigationForwardList.Last();
			navigationForwardList.RemoveAt(navigationForwardList.Count - 1);
			navigationBackList.Add(nextFolder);

			updateButtons(nextFolder);
			showFilesForPath(nextFolder);
		}

		void fileUpPressed (object sender, EventArgs e)
		{
			// Skips empty paths, the root, where GetParent has nothing useful to return, and a
			// typed path that does not exist.
			if (pathLabel.StringValue.Trim () != "" && pathLabel.StringValue != "/" && Directory.Exists (pathLabel.StringValue)) {
				// For "/Users/x/Pictures" the parent "/Users/x" becomes the new last history
				// entry.
				DirectoryInfo parentDirectory = Directory.GetParent (pathLabel.StringValue);
				navigationBackList.Add (parentDirectory.FullName);
				updateButtons (parentDirectory.FullName);
				showFilesForPath (parentDirectory.FullName);
			}
		}

		//Handles the click in the file open button
		public void fileOpenPressed (object sender, EventArgs e)
		{
			((MainWindow)View.Window).openFile ();
		}
		#endregion

		#region Public Methods		
		public void showFilesForPath (string folderPath)
		{
			setSelectedFile (folderPath);
		}

		public void setSelectedFile (string folderPath, string filePath = null)
		{
			// Only a call that names a file to select adds the folder to history and refreshes the
			// buttons.
			if (filePath != null) {
				FolderPath = folderPath;
				updateButtons (folderPath);
			}

			// The listed folder is the current one, which a path that does not exist restores.
			_folderPath = folderPath;
			pathLabel.StringValue = folderPath;

			// Matching is case-sensitive against these exact forms, so "a.png" and "a.PNG" are
			// listed but "a.Png" is not. Directory.GetFiles runs at once and throws if the folder
			// does not exist; the Where filter is deferred to the loop below.
			IEnumerable<string> ext = new List<string> { ".jpg", ".JPG", ".gif", ".GIF", ".png", ".PNG", ".jpeg", ".JPEG", ".tiff", ".TIFF", ".ico", ".ICO", ".bmp", ".BMP" };
			IEnumerable<string> fileList = Directory.GetFiles (folderPath, "*.*", SearchOption.TopDirectoryOnly).Where (s => ext.Any (e => s.EndsWith (e)));

			InvokeOnMainThread(() => {
				_fileArray = new NSMutableArray();

				// k counts only listed, non-hidden files, so it equals each model's index in the
				// new array.
				int k=0;
				foreach(string file in fileList) {
					if (Path.GetFileName(file)[0] != '.') {
						FileBrowserModel fileModel = new FileBrowserModel(file);
						
						if ((filePath != null) && (filePath.Equals(file))) {
							fileModel.selected = true;
							_lastSelectedFilePath = fileModel.filePath;
						} else if (filePath == null && View.fileArrayController.SelectedObjects.Length == 1 && k == (int)View.fileArrayController.SelectionIndex) {
							fileModel.selected = true;
							_lastSelectedFilePath = fileModel.filePath;
						} else if (!_lastFilePath.Equals(NSString.Empty) && _lastFilePath.Contains(file)) {
							fileModel.selected = true;
							_lastSelectedFilePath = fileModel.filePath;
						}
						
						k++;
						
						_fileArray.Add(fileModel);
					}
				}
				
				addToFavButton.State = (PERSettings.SharedInstance.isFavorite(folderPath) ? NSCellStateValue.On : NSCellStateValue.Off);
				
				this.WillChangeValue ("fileArray");
				// Handing the new array to the controller is what updates the collection view.
				View.fileArrayController.Content = _fileArray;
				View.fileCollectionView.NeedsDisplay = true;
				this.DidChangeValue ("fileArray");
			});
		}

		public void setLastSelectedImagePath ()
		{
			// Saves the escaped URL of the first selected model so the next listing containing
			// that file marks it again.
			for(nuint i=0; i < _fileArray.Count; i++) {
				if(_fileArray.GetItem<FileBrowserModel> (i).selected) {
					_lastFilePath = _fileArray.GetItem<FileBrowserModel> (i).filePath;
					break;
				}
			}

		}

		public override void ObserveValue(NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context) {
			FileBrowserModel selectedFile = null;
			// Deferred by a zero delay and then to the main thread so the selection has settled;
			// the single-selection test repeats because it may change between the two.
			this.Invoke (delegate {
				if (View.fileArrayController.SelectedObjects.Length == 1) {
					selectedFile = (FileBrowserModel)View.fileArrayController.SelectedObjects[0];

					InvokeOnMainThread (() => {
						if (View.fileArrayController.SelectedObjects.Length == 1) {
							// When the main window accepts the image, only models with the same
							// URL stay selected; when it refuses and an earlier file was accepted,
							// the flags go back to that file.
							if (((MainWindow)View.Window).SetSelectedImage (new NSUrl (selectedFile.filePath))) {
								for (nuint i=0; i < _fileArray.Count; i++) {
									_fileArray.GetItem<FileBrowserModel> (i).selected = false;
									if (_fileArray.GetItem<FileBrowserModel> (i).filePath.Equals (selectedFile.filePath)) {
										_fileArray.GetItem<FileBrowserModel> (i).selected = true;
									}
								}
								selectedFile.selected = true;
							} else if (_lastSelectedFilePath != NSString.Empty) {
								View.fileArrayController.RemoveSelectedObjects (View.fileArrayController.SelectedObjects);
								
								for (nuint i=0; i < _fileArray.Count; i++) {
									_fileArray.GetItem<FileBrowserModel> (i).selected = false;
									if (_fileArray.GetItem<FileBrowserModel> (i).filePath.Equals (_lastSelectedFilePath)) {
										_fileArray.GetItem<FileBrowserModel> (i).selected = true;
									}
								}
							}
						}
					});
				}
			}, 0.0);
		}
		#endregion

		#region Computed Properties
		[Outlet]
		AppKit.NSButton addToFavButton { get; set; }

		[Outlet]
		AppKit.NSPopUpButton favoriteListButton { get; set; }

		[Outlet]
		AppKit.NSButton fileBackButton { get; set; }

		[Outlet]
		AppKit.NSButton fileForwardButton { get; set; }

		[Outlet]
		AppKit.NSButton fileOpenButton { get; set; }

		[Outlet]
		AppKit.NSButton fileUpButton { get; set; }

		[Outlet]
		AppKit.NSButton folderRefreshButton { get; set; }

		[Outlet]
		AppKit.NSView pathBackgroundView { get; set; }

		[Outlet]
		AppKit.NSTextField pathLabel { get; set; }
		#endregion
		
		#region Private Actions
		[Action ("pathEntered:")]
		void pathEntered (NSObject sender)
		{
			// A typed path that is not a folder is discarded and the field shows the current
			// folder again.
			if (Directory.Exists(pathLabel.StringValue)) {
				showFilesForPath(pathLabel.StringValue);
			} else {
				pathLabel.StringValue = _folderPath;
			}
		}
		#endregion

		void ReleaseDesignerOutlets ()
		{
			if (this.addToFavButton != null) {
				this.addToFavButton.Dispose ();
				this.addToFavButton = null;
			}
			if (this.favoriteListButton != null) {
				this.favoriteListButton.Dispose ();
				this.favoriteListButton = null;
			}
			if (this.fileBackButton != null) {
				this.fileBackButton.Dispose ();
				this.fileBackButton = null;
			}
			if (this.fileForwardButton != null) {
				this.fileForwardButton.Dispose ();
				this.fileForwardButton = null;
			}
			if (this.fileOpenButton != null) {
				this.fileOpenButton.Dispose ();
				this.fileOpenButton = null;
			}
			if (this.fileUpButton != null) {
				this.fileUpButton.Dispose ();
				this.fileUpButton = null;
			}
			if (this.folderRefreshButton != null) {
				this.folderRefreshButton.Dispose ();
				this.folderRefreshButton = null;
			}
			if (this.pathBackgroundView != null) {
				this.pathBackgroundView.Dispose ();
				this.pathBackgroundView = null;
			}
			if (this.pathLabel != null) {
				this.pathLabel.Dispose ();
				this.pathLabel = null;
			}
		}
	}
}
