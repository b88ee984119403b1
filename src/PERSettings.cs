/*
 * Stores the app's preferences in a user-defaults store. It exposes fixed key names, seeds
 * defaults for missing keys, and keeps the favorite file paths in an in-memory array.
 * AddPERSettingVariablesIfNotExists should run first, since the favorite methods read and edit
 * only that array. Each edit writes the whole array back under its key and synchronizes.
 */
using Foundation;

namespace PhotoEraser.Mac
{
    public class PERSettings: NSUserDefaults
    {
        private static PERSettings _sharedObj;
        /// <summary>
        /// Created lazily on first read and reused after that.
        /// </summary>
        public static PERSettings SharedInstance 
        {
            get
            {
                if (_sharedObj == null)
                {
                    _sharedObj = new PERSettings();
                }
                return _sharedObj;
            }
        }

        /// <summary>
        /// These properties only return the fixed key names below, so callers can read and write
        /// the same entries this class seeds.
        /// </summary>
        [Export ("BrushSliderValueKey")]
        public string BrushSliderValueKey {
            get {
                return _BrushSliderValueKey;
            }
        }

        [Export ("CloneBrushSliderValueKey")]
        public string CloneBrushSliderValueKey {
            get {
                return _CloneBrushSliderValueKey;
            }
        }

        [Export ("CloneFeatherSliderValueKey")]
        public string CloneFeatherSliderValueKey {
            get {
                return _CloneFeatherSliderValueKey;
            }
        }

        [Export ("CloneIsAlignedValueKey")]
        public string CloneIsAlignedValueKey {
            get {
                return _CloneIsAlignedValueKey;
            }
        }
        
        [Export ("CropListKey")]
        public string CropListKey {
            get {
                return _CropListKey;
            }
        }
        
        [Export ("RecentFilePathsArrayKey")]
        public string RecentFilePathsArrayKey {
            get {
                return _RecentFilePathsArrayKey;
            }
        }
        
        [Export ("FavoriteFilePathsArrayKey")]
        public string FavoriteFilePathsArrayKey {
            get {
                return _FavoriteFilePathsArrayKey;
            }
        }
        
        [Export ("FavoriteFilePathsArray")]
        public NSArray FavoriteFilePathsArray {
            get {
                return _FavoriteFilePathsArray;
            }
        }


        string _BrushSliderValueKey= "PERBrushSliderValueKey";
        string _CloneBrushSliderValueKey = "PERCloneBrushSliderValueKey";
        string _CloneFeatherSliderValueKey = "PERCloneFeatherSliderValueKey";
        string _CloneIsAlignedValueKey = "PERCloneIsAlignedValueKey";
        string _CropListKey = "PERCropListKey";
        string _RecentFilePathsArrayKey = "PERRecentFilePathsArrayKey";
        string _FavoriteFilePathsArrayKey = "PERFavoriteFilePathsArrayKey";
        /// <summary>
        /// Starts empty and receives the stored favorites only when
        /// AddPERSettingVariablesIfNotExists finds that key already set.
        /// </summary>
        NSMutableArray _FavoriteFilePathsArray = new NSMutableArray ();

        public PERSettings()
        {

        }

        /// <summary>
        /// Writes a default only where a key has no value, so changed settings survive: brush 1,
        /// clone brush 30, feather 100, aligned cloning on, and empty recent and favorite lists;
        /// the crop list key gets none.
        /// </summary>
        public void AddPERSettingVariablesIfNotExists()
        {
            if(ValueForKey(new NSString(_BrushSliderValueKey)) == null)
            {
                SetInt(1, _BrushSliderValueKey);
            }
            if (ValueForKey(new NSString(_CloneBrushSliderValueKey)) == null)
            {
                SetInt(30, _CloneBrushSliderValueKey);
            }
            if (ValueForKey(new NSString(_CloneFeatherSliderValueKey)) == null)
            {
                SetInt(100, _CloneFeatherSliderValueKey);
            }
            if (ValueForKey(new NSString(_CloneIsAlignedValueKey)) == null)
            {
                SetBool(true, _CloneIsAlignedValueKey);
            }
            if (ValueForKey(new NSString(_RecentFilePathsArrayKey)) == null)
            {
				SetValueForKey(new NSMutableArray(), new NSString(_RecentFilePathsArrayKey));
            }
            if (ValueForKey(new NSString(_FavoriteFilePathsArrayKey)) == null)
            {
				SetValueForKey(_FavoriteFilePathsArray, new NSString(_FavoriteFilePathsArrayKey));
			}
			else
            {
                // Each call appends the stored entries to whatever the in-memory array already
                // holds.
                _FavoriteFilePathsArray.AddObjects(ArrayForKey(_FavoriteFilePathsArrayKey));
            }
        }

        /// <summary>
        /// Appends without a duplicate check, so a path can appear twice; then the whole array is
        /// stored and flushed.
        /// </summary>
        public void addFavoritePath(string filePath)
        {
            NSString str = new NSString(filePath);
            _FavoriteFilePathsArray.Add(str);
            SetValueForKey(_FavoriteFilePathsArray, new NSString(_FavoriteFilePathsArrayKey));
            Synchronize();
        }

        /// <summary>
        /// Removes only the first equal entry and writes back only if one was found; an unknown
        /// path changes nothing.
        /// </summary>
        public void removeFavoritePath(string filePath)
        {
            NSString str = new NSString(filePath);
            for(nuint i = 0; i < _FavoriteFilePathsArray.Count; i++)
            {
                if(_FavoriteFilePathsArray.GetItem<NSString>(i).IsEqual(str))
                {
                    _FavoriteFilePathsArray.RemoveObject((nint)i);
                    SetValueForKey(_FavoriteFilePathsArray, new NSString(_FavoriteFilePathsArrayKey));
                    Synchronize();
                    break;
                }
            }
        }

        /// <summary>
        /// Linear search by string equality over the in-memory array only, so it reports false
        /// until favorites have been loaded.
        /// </summary>
        public bool isFavorite(string filePath)
        {
            NSString str = new NSString(filePath);
            for (nuint i = 0; i < _FavoriteFilePathsArray.Count; i++)
            {
                if (_FavoriteFilePathsArray.GetItem<NSString>(i).IsEqual(str))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
