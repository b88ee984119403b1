/*
 * Implements the bottom panel as a view loaded from a nib. Once its outlets are connected,
 * AwakeFromNib gives the left, right and up arrow buttons and the open-file button new cells with
 * the dark background color and icons from the shared image resource, and makes the header
 * layer-backed with the same color. Other code places content in the panel through
 * addCollectionViewInPanel, which adds a view under the collectionPanel outlet. sharedObject hands
 * out one lazily made instance built with the parameterless constructor rather than loaded from a
 * nib.
 */
namespace PhotoEraser.Mac
{
    using System;
    using System.Drawing;
    using System.Linq;
    using AppKit;
    using CoreAnimation;
    using Foundation;
    using ObjCRuntime;

    [Register("PERBottomPanelView")]
    public partial class PERBottomPanelView : NSView
    {
        /// <summary>
        /// Runs after the nib has connected the outlets. setAssets dereferences every outlet, so it
        /// cannot run any earlier.
        /// </summary>
        public override void AwakeFromNib()
        {
            this.setAssets();
        }

        private static PERBottomPanelView singleInstance = null;

        /// <summary>
        /// The first call creates the instance. Every later call returns that same object.
        /// </summary>
        public static PERBottomPanelView sharedObject()
        {
            if (PERBottomPanelView.singleInstance == null)
            {
                PERBottomPanelView.singleInstance = new PERBottomPanelView();
            }
            return PERBottomPanelView.singleInstance;
        }

        private void setAssets()
        {
            // Each button gets a brand-new NSButtonCell that replaces the one from the nib. Any
            // cell settings made in the nib are therefore lost, and only the background, the image
            // and the proportional down-scaling set here remain.
            this.leftArrowBtn.Cell = new NSButtonCell() { BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR), Image = ImageResource.SharedInstance().LEFT_ARROW, ImageScale = NSImageScale.ProportionallyDown };
            this.rightArrowBtn.Cell = new NSButtonCell() { BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR), Image = ImageResource.SharedInstance().RIGHT_ARROW, ImageScale = NSImageScale.ProportionallyDown };
            this.upArrowBtn.Cell = new NSButtonCell() { BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR), Image = ImageResource.SharedInstance().UP_ARROW, ImageScale = NSImageScale.ProportionallyDown };
            this.openFileBtn.Cell = new NSButtonCell() { BackgroundColor = NSColor.FromCGColor(PERConstants.sharedObject().DARK_BACKGROUND_COLOR), Image = ImageResource.SharedInstance().OPEN_MENU_ICON, ImageScale = NSImageScale.ProportionallyDown };
            // WantsLayer must be set first so the view has a backing layer. Otherwise Layer would
            // be null on the next line.
            this.bottomPanelHeader.WantsLayer = true;
            this.bottomPanelHeader.Layer.BackgroundColor = PERConstants.sharedObject().DARK_BACKGROUND_COLOR;
        }

         #region Constructors

        // Called when created from unmanaged code
        public PERBottomPanelView(IntPtr handle) : base (handle)
        {
            Initialize ();
        }
        // Called when created directly from a XIB file
        [Export ("initWithCoder:")]
        public PERBottomPanelView (NSCoder coder) : base (coder)
        {
            Initialize ();
        }
        // Shared initialization code
        public PERBottomPanelView () 
        {
            Initialize();
        }
        void Initialize ()
        {
        }

        #endregion

        #region Actions/Method

        public void addCollectionViewInPanel(NSView view)
        {
            // No frame or constraints are set here, so the added view keeps whatever frame it
            // already has inside collectionPanel.
            this.collectionPanel.AddSubview(view);
        }
        #endregion

    }
}
