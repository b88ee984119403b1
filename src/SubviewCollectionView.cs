/*
 * Implements a nib-loaded view that wraps an NSArrayController outlet and reports its selection.
 * AwakeFromNib observes the controller's selectionIndexes through key-value observing. Each change
 * raises BrowserSelected with the controller's current single selection index. SelectionIndex
 * reads and writes that same index, converting between nint and nuint.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace PhotoEraser.Mac
{
    [Register("SubviewCollectionView")]
    public partial class SubviewCollectionView : NSView
    {
        public nint SelectionIndex{
            get {
                // Reads the controller's single-selection index and casts it to a signed value.
                return (nint)BrowserArray.SelectionIndex;
            }
            set {
                BrowserArray.SelectionIndex = (nuint)value;
            }
        }

        #region Constructors

        // Called when created from unmanaged code
        public SubviewCollectionView(IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public SubviewCollectionView(NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        // Shared initialization code
        void Initialize ()
        {
        }

        #endregion
		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

            // Subscribed here because BrowserArray is an outlet and is only connected once the nib
            // has loaded.
            this.BrowserArray.AddObserver("selectionIndexes", NSKeyValueObservingOptions.New, (sender) =>
            {
                RaiseBrowserSelected((nint)this.BrowserArray.SelectionIndex);
            });
		}

        public delegate void BrowserSelectedDelegate(nint index);
        internal void RaiseBrowserSelected(nint index) 
        { 
            // Raised only when at least one handler is attached. Without one, selection changes
            // are dropped.
            if (BrowserSelected != null)
                BrowserSelected(index);
        }

        public event BrowserSelectedDelegate BrowserSelected;
    }
}
