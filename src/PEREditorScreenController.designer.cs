using Foundation;

namespace PhotoEraser.Mac
{
    [Register("PEREditorScreenController")]
    partial class PEREditorScreenController
    {
        [Outlet]
        AppKit.NSView bottomPanel { get; set; }

        [Outlet]
        AppKit.NSView bottomPanelFileBrowser { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint bottomPanelHeightConstraint { get; set; }

        [Outlet]
        AppKit.NSView cloneRightPanelSubpanel { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint cloneRightPanelSubpanelHeightConstraint { get; set; }

        [Outlet]
        CloneView cloneView { get; set; }

        [Outlet]
        AppKit.NSView cropRightPanelSubpanel { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint cropRightPanelSubpanelHeightConstaint { get; set; }

        [Outlet]
        CropView cropView { get; set; }

        [Outlet]
        ImageDrawingView imageDrawingView { get; set; }

        [Outlet]
        AppKit.NSButton imageFullscreenMode { get; set; }

        [Outlet]
        AppKit.NSButton imageRedoActionBtn { get; set; }

        [Outlet]
        AppKit.NSButton imageSaveChanges { get; set; }

        [Outlet]
        AppKit.NSButton imageUndoActionBtn { get; set; }

        [Outlet]
        PERSlider imageZoomSlider { get; set; }

        [Outlet]
        PERStepper imageZoomStepper { get; set; }

        [Outlet]
        AppKit.NSView middlePanel { get; set; }

        [Outlet]
        AppKit.NSView middlePanelCrop { get; set; }

        [Outlet]
        ObservableScrollView middlePanelScroller { get; set; }

        [Outlet]
        AppKit.NSView rightPanel { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint rightPanelWidthConstraint { get; set; }

        [Outlet]
        SelectEraseView selectEraseView { get; set; }

        [Outlet]
        AppKit.NSView selectRightPanelSubpanel { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint selectRightPanelSubpanelHeightConstraint { get; set; }

        [Outlet]
        AppKit.NSButton subpanelClonning { get; set; }

        [Outlet]
        AppKit.NSButton subpanelCrop { get; set; }

        [Outlet]
        AppKit.NSButton subpanelSelect { get; set; }

        [Outlet]
        AppKit.NSButton toggleBottomPanelViewBtn { get; set; }

        [Outlet]
        AppKit.NSButton toggleRightPanelViewBtn { get; set; }

        [Action("onToggleBottomPanelBtnClick:")]
        partial void onToggleBottomPanelBtnClick(Foundation.NSObject sender);

        [Action("onToggleClonningRightPanelSubpanelBtnClick:")]
        partial void onToggleClonningRightPanelSubpanelBtnClick(Foundation.NSObject sender);

        [Action("onToggleCropRightPanelSubpanelBtnClick:")]
        partial void onToggleCropRightPanelSubpanelBtnClick(Foundation.NSObject sender);

        [Action("onToggleRightPanelBtnClick:")]
        partial void onToggleRightPanelBtnClick(Foundation.NSObject sender);

        [Action("onToggleSelectRightPanelSubpanelBtnClick:")]
        partial void onToggleSelectRightPanelSubpanelBtnClick(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (subpanelCrop != null)
            {
                subpanelCrop.Dispose();
                subpanelCrop = null;
            }

            if (subpanelSelect != null)
            {
                subpanelSelect.Dispose();
                subpanelSelect = null;
            }

            if (subpanelClonning != null)
            {
                subpanelClonning.Dispose();
                subpanelClonning = null;
            }

            if (bottomPanel != null)
            {
                bottomPanel.Dispose();
                bottomPanel = null;
            }

            if (bottomPanelFileBrowser != null)
            {
                bottomPanelFileBrowser.Dispose();
                bottomPanelFileBrowser = null;
            }

            if (bottomPanelHeightConstraint != null)
            {
                bottomPanelHeightConstraint.Dispose();
                bottomPanelHeightConstraint = null;
            }

            if (cloneRightPanelSubpanel != null)
            {
                cloneRightPanelSubpanel.Dispose();
                cloneRightPanelSubpanel = null;
            }

            if (cloneRightPanelSubpanelHeightConstraint != null)
            {
                cloneRightPanelSubpanelHeightConstraint.Dispose();
                cloneRightPanelSubpanelHeightConstraint = null;
            }

            if (cloneView != null)
            {
                cloneView.Dispose();
                cloneView = null;
            }

            if (cropRightPanelSubpanel != null)
            {
                cropRightPanelSubpanel.Dispose();
                cropRightPanelSubpanel = null;
            }

            if (cropRightPanelSubpanelHeightConstaint != null)
            {
                cropRightPanelSubpanelHeightConstaint.Dispose();
                cropRightPanelSubpanelHeightConstaint = null;
            }

            if (cropView != null)
            {
                cropView.Dispose();
                cropView = null;
            }

            if (imageDrawingView != null)
            {
                imageDrawingView.Dispose();
                imageDrawingView = null;
            }

            if (imageFullscreenMode != null)
            {
                imageFullscreenMode.Dispose();
                imageFullscreenMode = null;
            }

            if (imageRedoActionBtn != null)
            {
                imageRedoActionBtn.Dispose();
                imageRedoActionBtn = null;
            }

            if (imageSaveChanges != null)
            {
                imageSaveChanges.Dispose();
                imageSaveChanges = null;
            }

            if (imageUndoActionBtn != null)
            {
                imageUndoActionBtn.Dispose();
                imageUndoActionBtn = null;
            }

            if (imageZoomSlider != null)
            {
                imageZoomSlider.Dispose();
                imageZoomSlider = null;
            }

            if (imageZoomStepper != null)
            {
                imageZoomStepper.Dispose();
                imageZoomStepper = null;
            }

            if (middlePanel != null)
            {
                middlePanel.Dispose();
                middlePanel = null;
            }

            if (middlePanelCrop != null)
            {
                middlePanelCrop.Dispose();
                middlePanelCrop = null;
            }

            if (middlePanelScroller != null)
            {
                middlePanelScroller.Dispose();
                middlePanelScroller = null;
            }

            if (rightPanel != null)
            {
                rightPanel.Dispose();
                rightPanel = null;
            }

            if (rightPanelWidthConstraint != null)
            {
                rightPanelWidthConstraint.Dispose();
                rightPanelWidthConstraint = null;
            }

            if (selectEraseView != null)
            {
                selectEraseView.Dispose();
                selectEraseView = null;
            }

            if (selectRightPanelSubpanel != null)
            {
                selectRightPanelSubpanel.Dispose();
                selectRightPanelSubpanel = null;
            }

            if (selectRightPanelSubpanelHeightConstraint != null)
            {
                selectRightPanelSubpanelHeightConstraint.Dispose();
                selectRightPanelSubpanelHeightConstraint = null;
            }

            if (toggleBottomPanelViewBtn != null)
            {
                toggleBottomPanelViewBtn.Dispose();
                toggleBottomPanelViewBtn = null;
            }

            if (toggleRightPanelViewBtn != null)
            {
                toggleRightPanelViewBtn.Dispose();
                toggleRightPanelViewBtn = null;
            }
        }
    }
}
