/*
 * Defines a model object for Cocoa bindings. BrowserModel exposes a name, an occupation, a manager
 * flag, a computed icon and a list of child models under exported keys. Each setter wraps its
 * write in WillChangeValue and DidChangeValue, so bound controls and key-value observers refresh.
 * The list methods follow key-value coding naming (insertObject:in…AtIndex:,
 * removeObjectFrom…AtIndex:, set…:), so an array controller bound to BrowserModelArray can change
 * the list through them. isEmployee and NumberOfEmployees are derived from the list's count.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac
{
    public class MacDataBinding
    {
        [Register("BrowserModel")]
        public class BrowserModel : NSObject
        {
            string _name = "";
            string _occupation = "";
            bool _isManager = false;
            /// <summary>
            /// Backing list for BrowserModelArray. The getter returns this same object typed as
            /// NSArray, so readers see later additions and removals.
            /// </summary>
            NSMutableArray _browserModelArray = new NSMutableArray();

            public BrowserModel ()
            {
            }

            public BrowserModel (string name, string occupation)
            {
                Name = name;
                Occupation = occupation;
            }

            public BrowserModel (string name, string occupation, bool manager)
            {
                Name = name;
                Occupation = occupation;
                // Assigning through the property rather than the field sends the isManager and
                // Icon change notices.
                isManager = manager;
            }

            [Export("Name")]
            public string Name { 
                get { return _name; } 
                set {
                    WillChangeValue ("Name");
                    _name = value; 
                    DidChangeValue ("Name");
                }
            }
            [Export("Occupation")]
            public string Occupation { 
                get { return _occupation; }
                set { 
                    WillChangeValue("Occupation");
                    _occupation = value;
                    DidChangeValue("Occupation");
                }
            }
            [Export("isManager")]
            public bool isManager { 
                get { return _isManager; } 
                set{
                    WillChangeValue("isManager");
                    // Icon has no setter and is computed from _isManager, so observers of Icon
                    // must be told as well. The Will calls come before the write and the matching
                    // Did calls come after it.
                    WillChangeValue("Icon");

                    _isManager = value;

                    DidChangeValue("isManager");
                    DidChangeValue("Icon");
                }
            }

            [Export("isEmployee")]
            public bool isEmployee { get { return (NumberOfEmployees == 0); } }


            [Export("Icon")]
            public NSImage Icon {get{
                // Chooses one of two shared images from the manager flag. Its value changes
                // whenever isManager is set, which is why that setter also announces Icon.
                if (isManager)
                    return ImageResource.SharedInstance().CROP_BG;
                
                return ImageResource.SharedInstance().SELECT_ERASE_BG;
                }
            }

            [Export("BrowserModelArray")]
            public NSArray BrowserModelArray { get { return _browserModelArray; } }

            [Export("NumberOfEmployees")]
            public nint NumberOfEmployees { get { return (nint)_browserModelArray.Count; } }

            [Export("addObject:")]
            public void AddBrowser(BrowserModel browser) {
                this.WillChangeValue("BrowserModelArray");
                // Adding a child marks this model as a manager through the property. That sends
                // isManager and Icon notices inside the BrowserModelArray bracket.
                this.isManager = true;

                _browserModelArray.Add(browser);

                this.DidChangeValue("BrowserModelArray");
            }

            [Export("insertObject:inBrowserModelArrayAtIndex:")]
            public void InsertBrowser(BrowserModel browser, nint index){ 
                WillChangeValue("BrowserModelArray");

                // The index must lie between 0 and Count inclusive. Inserting at Count appends.
                _browserModelArray.Insert(browser, index);

                DidChangeValue("BrowserModelArray");
            }

            [Export("removeObjectFromBrowserModelArrayAtIndex:")]
            public void RemoveBrowser (nint index) {
                WillChangeValue("BrowserModelArray");

                // Removes the element at the given index, which must lie between 0 and Count − 1.
                _browserModelArray.RemoveObject(index);

                DidChangeValue("BrowserModelArray");
            }
            [Export("setBrowserModelArray:")]
            public void SetBrowserModelArray (NSMutableArray array){
                WillChangeValue("BrowserModelArray");
                // Replaces the reference rather than copying the elements. The caller's array
                // becomes the live backing list, and later changes to it show through
                // BrowserModelArray.
                _browserModelArray = array;
                DidChangeValue("BrowserModelArray");
            }

        }

    }
}
