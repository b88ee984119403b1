using AppKit;
using Foundation;

namespace PhotoEraser.Mac
{
    partial class SubviewCollectionViewController
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
