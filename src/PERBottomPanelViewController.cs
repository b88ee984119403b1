/*
 * Loads the bottom panel from the "PERBottomPanelView" nib. On the first read of View, it builds a
 * new collection view controller and embeds that controller's view in the panel. The loaded panel
 * is cached in a static field, so every instance of this controller returns the first panel that
 * was loaded.
 */
namespace PhotoEraser.Mac
{
    using System;
    using AppKit;
    using Foundation;

    [Register("PERBottomPanelViewController")]  
    public class PERBottomPanelViewController : NSViewController
    {
        /// <summary>
        /// Static, so it is shared by all controller instances. Only the first View access that
        /// finds it null sets it.
        /// </summary>
        private static PERBottomPanelView _sharedView;

        public PERBottomPanelViewController(IntPtr handle) : base (handle)
        {
            Initialize ();
        }

        [Export ("initWithCoder:")]
        public PERBottomPanelViewController (NSCoder coder) : base (coder)
        {
            Initialize ();
        }

        public PERBottomPanelViewController ()
                : base ("PERBottomPanelView", NSBundle.MainBundle)
        {
            Initialize ();
        }

        void Initialize ()
        {
        }

        public new PERBottomPanelView View
        {
            get{
                if (_sharedView == null) {
                    // Reading base.View makes the view controller load its nib if that has not
                    // happened yet. The cast expects the nib's root view to be a
                    // PERBottomPanelView.
                    _sharedView = (PERBottomPanelView)base.View;

                    // vc is not stored anywhere here. Only its view is added to the panel.
                    SubviewCollectionViewController vc = new SubviewCollectionViewController();
                    SubviewCollectionView view = vc.View;
                    _sharedView.addCollectionViewInPanel(view);
                }
                return _sharedView;
            }
        }
    }
}
