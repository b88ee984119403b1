/*
 * Keeps an ordered list of PERCropOption entries and stores it as keyed-archived NSData in
 * PERSettings under CropListKey. The constructor loads the list, or seeds it on first run. Every
 * mutating method writes the whole array back and synchronizes the settings. Slot 0 holds the free
 * option and slot 1 the image's original ratio, and later code reads those slots by position.
 */
using System;
using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
	public class PERCropOptionList
	{
		#region Private Variables
		NSMutableArray _arrObjects;
		/// <summary>
		/// Fixed positions that read() inserts into. setOriginalAspectRatio and OriginalAspectRatio
		/// address slot 1 directly.
		/// </summary>
		int FREE_INDEX = 0;
		int ORIGINAL_INDEX = 1;
		#endregion

		#region Constructors
		public PERCropOptionList ()
		{
			// read the data from the settings
			read();
		}
		#endregion

		#region Public Properties
		public NSMutableArray Array
		{
			get{ return _arrObjects; }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Entries are matched by Name. On a match, Add returns the existing index and writes
		/// nothing. Otherwise it appends and persists; for example, in a seeded list of 7 the new
		/// entry gets index 7.
		/// </summary>
		public int Add (PERCropOption item)
		{
			int index = -1;
			for (nuint i = 0; i < _arrObjects.Count; i++){
				if(_arrObjects.GetItem<PERCropOption>(i).Name.Equals(item.Name)){
					index = (int) i;
					break;
				}
			}
			if(index == -1){
				_arrObjects.Add(item);
				index = (int) _arrObjects.Count - 1;

				write();
			}
			return index;
		}

		public void RemoveAll ()
		{
			_arrObjects.RemoveAllObjects();
			write();
		}

		public void RemoveObjectAtIndex (int index)
		{
			// The lower bound of >0 means slot 0 is never removed. The list is written even when
			// nothing was removed.
			if (index > 0 && index < (int)_arrObjects.Count) {
				_arrObjects.RemoveObject (index);
			}
			write();
		}

		public void setOriginalAspectRatio (int imageWidth, int imageHeight)
		{
			// Replaces slot 1 in place, so the list needs at least two entries.
			_arrObjects.ReplaceObject (ORIGINAL_INDEX, new PERCropOption(imageWidth, imageHeight, "Original".ForKey()));
			write();
		}

		public double OriginalAspectRatio{
			get {
				// Returns 0 when slot 1 is missing, for example after RemoveAll.
				if ((int)_arrObjects.Count > ORIGINAL_INDEX) {
					return _arrObjects.GetItem<PERCropOption> ((nuint)ORIGINAL_INDEX).AspectRatio;
				}
				return 0;
			}
		}
		#endregion

		#region Private Methods

		void read ()
		{
			_arrObjects = new NSMutableArray ();
			NSData data = (NSData) PERSettings.SharedInstance.ValueForKey((NSString)PERSettings.SharedInstance.CropListKey);
			if (data == null) {
				_arrObjects.Add (new PERCropOption (1, 1, null));
				_arrObjects.Add (new PERCropOption (2, 3, null));
				_arrObjects.Add (new PERCropOption (3, 4, null));
				_arrObjects.Add (new PERCropOption (4, 5, null));
				_arrObjects.Add (new PERCropOption (5, 7, null));
				PERCropOption free = new PERCropOption (-1, 1, "Free".ForKey ());
				// Free is inserted at 0 and then Original at 1, giving the order Free, Original,
				// 1:1, 2:3, 3:4, 4:5, 5:7.
				_arrObjects.Insert(free, FREE_INDEX);
				PERCropOption original = new PERCropOption(1, 1, "Original".ForKey());
				_arrObjects.Insert(original, ORIGINAL_INDEX);
				write ();
			} else {
				// The unarchived array is copied item by item into a fresh mutable array.
				NSArray list = (NSArray) NSKeyedUnarchiver.UnarchiveObject (data);
				for (nuint i = 0; i < list.Count; i++) {
					_arrObjects.Add (list.GetItem<PERCropOption> (i));
				}
			}
		}

		void write ()
		{
			NSData data = NSKeyedArchiver.ArchivedDataWithRootObject (_arrObjects);
			PERSettings.SharedInstance.SetValueForKey (data, (NSString)PERSettings.SharedInstance.CropListKey);
			PERSettings.SharedInstance.Synchronize ();
		}
		#endregion
	}
}
