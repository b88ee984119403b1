/*
 * A singleton controller for the recent-files browser. It keeps two lists. _recentFilePathsArray
 * holds the ordered paths persisted in PERSettings, and _recentFileArray holds FileBrowserModel
 * entries for those paths that exist on disk. UpdateRecentFilesPaths reloads the paths, moves a
 * newly opened path to the front, trims the list, saves it and rebuilds the shown items. Selecting
 * one item through KVO opens it in the main window, or offers to drop it from the list if it is
 * missing. A delete notification removes a path the same way.
 */
using System;
using SolneVo.Imaging.Utils;
using CoreGraphics;
using Foundation;
using AppKit;
using System.Linq;
using System.IO;

namespace PhotoEraser.Mac
{
	[Register ("PERRecentFileBrowserController")]
	public class PERRecentFileBrowserController : NSViewController
	{
		private NSMutableArray _recentFileArray = new NSMutableArray();
		static PERRecentFileBrowserController singleInstance = null;
		private NSMutableArray _recentFilePathsArray = new NSMutableArray ();

		public static PERRecentFileBrowserController sharedObject()
		{			
			// The first call creates the controller from its nib and fills it from settings
			// without adding a path.
			if (null == singleInstance) {
				singleInstance = new PERRecentFileBrowserController ();
				singleInstance.UpdateRecentFilesPaths (null);
			}
			return singleInstance;
		}

		#region Constructors

		// Called when created from unmanaged code
		private PERRecentFileBrowserController (IntPtr handle) : base (handle)
		{
			Initialize ();
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		private PERRecentFileBrowserController (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		private PERRecentFileBrowserController() : base("PERRecentFileBrowser", NSBundle.MainBundle)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{			
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			// Watching selectionIndexes routes every selection change to ObserveValue.
			View.recentFileArrayController.AddObserver(this, "selectionIndexes", NSKeyValueObservingOptions.OldNew | NSKeyValueObservingOptions.New, IntPtr.Zero);
			NSNotificationCenter.DefaultCenter.AddObserver(new NSString(FileBrowserModel.kDeleteFromRecentFilesArrayNotification), deleteRecentFileNotification);
		}

		#region Properties		
		new public PERRecentFileBrowser View
		{
			get { return (PERRecentFileBrowser)base.View; }
		}

		[Export("recentFileArray")]
		public NSArray recentFileArray 
		{
			get 
			{
				 return _recentFileArray;
			}
		}

		#endregion

		#region Private methods

		private void deleteFileFromRecentFilesArray(string filePath)
		{
			var settings = PERSettings.SharedInstance;

			for (int i = 0 ; i < _recentFilePathsArray.Count; i++)
			{
				if (((string)_recentFilePathsArray.GetItem<NSString>((nuint)i)).Equals(filePath))
				{
					_recentFilePathsArray.RemoveObject(i);
				}			
			}

			// Writing the trimmed list back and synchronizing keeps the stored paths in step with
			// the browser and the Open Recent menu.
			settings.SetValueForKey(_recentFilePathsArray, new NSString(settings.RecentFilePathsArrayKey));
			settings.Synchronize();
			
			showAllRecentFiles();
			((MainWindow)NSApplication.SharedApplication.MainWindow).updateOpenRecentFileSubMenu(_recentFilePathsArray);
		}

		private void deleteRecentFileNotification(NSNotification notification)
		{
			string filePath = notification.Object.ToString();
			// The notification carries a URL string; its (unescaped) path is compared with the
			// stored plain paths.
			filePath = new NSUrl(filePath).Path;
			this.deleteFileFromRecentFilesArray(filePath);
		}

		#endregion

		#region Public Methods

		[Export("addObject:")]
		public void addObject (FileBrowserModel fileObject)
		{			
			// The will/did pair notifies observers of the exported recentFileArray key.
			WillChangeValue ("recentFileArray");
			_recentFileArray.Add(fileObject);
			DidChangeValue ("recentFileArray");			
		}

		[Export ("RemoveAllObjects")]
		public void removeAllObjects ()
		{
			WillChangeValue ("recentFileArray");
			_recentFileArray.RemoveAllObjects ();
			DidChangeValue ("recentFileArray");
		}

		public void showAllRecentFiles()
		{
			NSFileManager fileManager = new NSFileManager();

			// Rebuilds from scratch on each call. A path whose file is missing stays in the path
			// list but is not shown.
			_recentFileArray.RemoveAllObjects();

			for(nuint i = 0 ; i < _recentFilePathsArray.Count; i++)
			{
				var filePath = _recentFilePathsArray.GetItem<NSString>(i).ToString();

			
				//Checking for the existance of files
				if(fileManager.FileExists(filePath))
				{
             		_recentFileArray.Add(new FileBrowserModel(filePath));
				}
			}

			// Reassigning Content makes the array controller pick up the rebuilt list.
			View.recentFileArrayController.Content = _recentFileArray;
			View.recentFilesCollectionView.NeedsDisplay = true;
		}
		public NSMutableArray RecentFilePathsArray 
		{
			get { return _recentFilePathsArray;}
			set { _recentFilePathsArray = value; }
		}
		public override void ObserveValue (NSString keyPath, NSObject ofObject, NSDictionary change, IntPtr context)
        {
			// Acts only when exactly one item is selected; clearing the selection or choosing
			// several items does nothing.
			if (View.recentFileArrayController.SelectedObjects.Length == 1)
			{
				// Invoke with a delay of 0 defers the work until after the KVO callback. The inner
				// call then runs the window and alert work on the main thread.
				Invoke (new Action(() => {
					var selectedFile = (FileBrowserModel) View.recentFileArrayController.SelectedObjects.ElementAt(0);
					InvokeOnMainThread (new Action(() => {

						string filePath = new NSUrl(selectedFile.filePath).RelativePath;
						if (File.Exists(filePath))
						{
							((MainWindow) View.Window).SetSelectedImage (new NSUrl(selectedFile.filePath));
						}
						else
						{
							var alert = new NSAlert () { AlertStyle = NSAlertStyle.Warning, MessageText = string.Format("The file {0} could not be opened.".ForKey(), selectedFile.fileName), InformativeText = "The file may not exist on disc at available path. Will be removed from recent files list.".ForKey() };
							alert.AddButton("Ok".ForKey());
							long result = alert.RunModal ();
							// The alert has only an Ok button, so the first-button result is the
							// normal way it closes, and that result drops the path.
							if (result == (long)NSAlertButtonReturn.First)
							{
								deleteFileFromRecentFilesArray(filePath);
							}

						}
					}));
				}), 0);
			}
		}
		public void UpdateRecentFilesPaths (string currentPath = null)
		{
			_recentFilePathsArray.RemoveAllObjects ();
			PERSettings settings = PERSettings.SharedInstance;
			_recentFilePathsArray.AddObjects (settings.ArrayForKey (settings.RecentFilePathsArrayKey));
			if (null != currentPath)
			{
				for (int i = 0; i < _recentFilePathsArray.Count; i++)
				{
					if (((string)_recentFilePathsArray.GetItem<NSString> ((nuint)i)).Equals (currentPath))
					{
						_recentFilePathsArray.RemoveObject (i);
					}
				}

				// The oldest entry is dropped before the insert once the list has reached the
				// threshold. With a threshold of 10 and 10 paths, the list goes to 9 and then back
				// to 10.
				if (_recentFilePathsArray.Count >= PERConstants.sharedObject ().RECENT_FILES_THRESHOLD_COUNT)
				{
					_recentFilePathsArray.RemoveLastObject ();
				}

				// The newest path goes to index 0, so the list runs from most to least recent.
				_recentFilePathsArray.Insert (NSObject.FromObject (currentPath), 0);

				settings.SetValueForKey (_recentFilePathsArray, new NSString(settings.RecentFilePathsArrayKey));
				settings.Synchronize ();
			}
			// The shown items are rebuilt even when no path was added, so files deleted on disk
			// drop out of view.
			showAllRecentFiles ();
		}

		#endregion
}
}
