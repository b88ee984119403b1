using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
    partial class SubviewCollectionView
    {
        [Outlet]
        NSArrayController BrowserArray { get; set; }

        [Outlet]
        NSCollectionView BrowserCollection { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (BrowserArray != null) {
                BrowserArray.Dispose ();
                BrowserArray = null;
            }

            if (BrowserCollection != null) {
                BrowserCollection.Dispose ();
                BrowserCollection = null;
            }
        }
    }
}
