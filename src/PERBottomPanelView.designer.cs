namespace PhotoEraser.Mac
{
    using AppKit;
    using Foundation;

    partial class PERBottomPanelView
    {
        [Outlet]
        NSView bottomPanelHeader { get; set; }

        [Outlet]
        NSView collectionPanel { get; set; }

        [Outlet]
        NSButton leftArrowBtn { get; set; }

        [Outlet]
        NSButton openFileBtn { get; set; }

        [Outlet]
        NSButton rightArrowBtn { get; set; }

        [Outlet]
        NSButton upArrowBtn { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (collectionPanel != null) {
                collectionPanel.Dispose ();
                collectionPanel = null;
            }

            if (bottomPanelHeader != null) {
                bottomPanelHeader.Dispose ();
                bottomPanelHeader = null;
            }

            if (leftArrowBtn != null) {
                leftArrowBtn.Dispose ();
                leftArrowBtn = null;
            }

            if (rightArrowBtn != null) {
                rightArrowBtn.Dispose ();
                rightArrowBtn = null;
            }

            if (upArrowBtn != null) {
                upArrowBtn.Dispose ();
                upArrowBtn = null;
            }

            if (openFileBtn != null) {
                openFileBtn.Dispose ();
                openFileBtn = null;
            }
        }
    }
}
