/*
 * Implements a controller that loads the "SubviewCollectionView" nib and also serves as the data
 * source for what is bound to it. It exposes BrowserModelArray with key-value-coding-compliant
 * add, insert, remove and set methods, and each brackets its change with WillChangeValue and
 * DidChangeValue so anything bound to that key updates. AwakeFromNib seeds eight sample
 * BrowserModel entries, two of them flagged as managers. View returns the nib's root view typed as
 * SubviewCollectionView.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac
{
    [Register("SubviewCollectionViewController")]
    public partial class SubviewCollectionViewController : NSViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public SubviewCollectionViewController (IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SubviewCollectionViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        // Call to load from the XIB/NIB file
        public SubviewCollectionViewController () : base ("SubviewCollectionView", NSBundle.MainBundle)
        {
            Initialize ();
        }
        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion

        #region Methods
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Each entry goes through AddBrowser rather than the field, so every addition posts a
            // BrowserModelArray change. The object initializer sets isManager through its property
            // after construction, so that entry's own notices fire too.
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Alex Carter", Occupation = "Documentation Manager", isManager = true });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Blair Hollis", Occupation = "Technical Writer" });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Casey Rowan", Occupation = "Web & Infrastructure" });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Dana Pryor", Occupation = "Technical Writer" });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Ellis Warde", Occupation = "Technical Writer" });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Frankie Loy", Occupation = "Technical Writer" });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Gray Tamsin", Occupation = "API Documentation Manager", isManager = true });
            this.AddBrowser(new MacDataBinding.BrowserModel { Name = "Harper Quill", Occupation = "API Documentor" });        
        }

        /// <summary>
        /// Reading base.View loads the nib on first access. The cast expects the root view to be a
        /// SubviewCollectionView.
        /// </summary>
        public new SubviewCollectionView View
        {
            get { return (SubviewCollectionView)base.View; }
        }

        [Export("addObject:")]
        public void AddBrowser(MacDataBinding.BrowserModel browser)
        {
            WillChangeValue("BrowserModelArray");
            _browserModelArray.Add(browser);
            DidChangeValue("BrowserModelArray");
        }

        [Export("insertObject:inBrowserModelArrayAtIndex:")]
        public void InsertBrowser(MacDataBinding.BrowserModel browser, nint index)
        {
            WillChangeValue("BrowserModelArray");
            // The index must lie between 0 and Count inclusive. Inserting at Count appends.
            _browserModelArray.Insert(browser, index);
            DidChangeValue("BrowserModelArray");
        }

        [Export("removeObjectFromBrowserModelArrayAtIndex:")]
        public void RemoveBrowser(nint index)
        {
            WillChangeValue("BrowserModelArray");
            // Removes the element at the given index, which must lie between 0 and Count − 1.
            _browserModelArray.RemoveObject(index);
            DidChangeValue("BrowserModelArray");
        }

        [Export("setBrowserModelArray:")]
        public void SetBrowserModelArray(NSMutableArray array)
        {
            WillChangeValue("BrowserModelArray");
            // Replaces the reference, so the caller's array becomes the live backing list.
            _browserModelArray = array;
            DidChangeValue("BrowserModelArray");
        }

        /// <summary>
        /// Field initializers run before any constructor body, so the array already exists when
        /// AwakeFromNib starts adding to it.
        /// </summary>
        private NSMutableArray _browserModelArray = new NSMutableArray();

        [Export("BrowserModelArray")]
        public NSArray BrowserModelArray { get { return _browserModelArray; } }
        #endregion
    }
}
