/*
 * Runs the photo editor screen. It hosts an image drawing view in a scrolling middle panel with
 * three overlay views (crop, select-and-erase, clone), the matching tool subpanels in the right
 * panel, and a file browser in the bottom panel. Switching tools goes through the SelectedTool
 * setter, which shows one overlay and its subpanel. When a tool's Done is pressed, ModifyCrop,
 * ModifySelectErase or ModifyClone builds a new image, pushes undo records to the shared
 * PERUndoRedoController and passes the image to OpenImage. OpenImage spreads that image to the
 * shared drawing-view object, the display model and every overlay, then resyncs the zoom controls.
 * The _isClonningInProgress and _isSelectEraseClicked flags carry state across OpenImage, and
 * notifications from other code drive the undo/redo buttons, clone completion and the brush
 * preview.
 */
using System;
using CoreGraphics;
using System.Collections.Generic;
using System.Linq;
using static CoreGraphics.RectangleFExtensions;
using Foundation;
using AppKit;
using SolneVo.Imaging.ContentAware;
using PhotoEditor.Shared;
using System.IO;

namespace PhotoEraser.Mac
{
    public partial class PEREditorScreenController : NSViewController
    {
        #region Statics
        /// <summary>
        /// Notification name observed in AwakeFromNib; posting it runs onClonningChangesDone, which
        /// marks the image modified and reopens the clone view's image.
        /// </summary>
        public static string kImageShouldCloneNotification = "ImageShouldCloneNotification";
        /// <summary>
        /// Notification name observed in AwakeFromNib; its object must be an NSNumber, and a value
        /// equal to zero turns the brush preview circle off while any other value turns it on.
        /// </summary>
        public static string kImageShouldDrawnNotification = "ImageShouldDrawnNotification";
        #endregion

        #region Variables
        /// <summary>
        /// Full panel sizes read from the layout constraints in AwakeFromNib. The visibility
        /// setters set a constraint to 0 when hiding a panel and use these values to restore it.
        /// </summary>
        private nfloat _bottomPanelHeight;
        private nfloat _rightPanelWidth;
        /// <summary>
        /// Brush-size preview circle currently added to the view, or null when none is shown.
        /// DrawCircle replaces it and eraseCircle removes it.
        /// </summary>
        private CustomView _customView;
        /// <summary>
        /// Set by the clone notification. While true, OpenImage keeps the clone view's strokes and
        /// feather and skips the clone brush preview, and selecting EditorTool.None clears the flag
        /// instead of hiding the overlays. OpenImage(NSUrl) and the clone Done branch reset it.
        /// </summary>
        private Boolean _isClonningInProgress;
        /// <summary>
        /// Set from kImageShouldDrawnNotification; DrawCircle adds a preview circle only while this
        /// is true.
        /// </summary>
        private Boolean _shouldDrawCloningBrush;
        private EditorTool _selectedTool;
        private FileBrowserViewController _fileBrowserController;
        private PERSelectEraseSubpanelViewController _selectEraseSubpanelController;
        private PERCloneSubpanelViewController _cloneSubpanelController;
        private PERCropSubpanelViewController _cropSubpanelController;
        /// <summary>
        /// Result of the last crop that produced a usable rectangle; ModifyCrop reopens it when a
        /// new crop scales to less than one pixel.
        /// </summary>
        private NSImage _lastCroppedImage;
        /// <summary>
        /// Tells the next OpenImage call to restore _lastZoomLevel and _lastScrollPoint.
        /// ModifySelectErase and ModifyClone set it, and OpenImage clears it after using it.
        /// </summary>
        private bool _isSelectEraseClicked = false;
        /// <summary>
        /// Zoom percent before the latest control change. UpdateZoom keeps it, and the slider
        /// handler uses it to limit each jump to 40 percent.
        /// </summary>
        private int _lastZoom;
		/// <summary>
		/// Zoom factor and scroll origin saved just before an edited image is reopened. The initial
		/// -1 and empty point are not read, because OpenImage uses them only after
		/// _isSelectEraseClicked is set together with them.
		/// </summary>
		private float _lastZoomLevel = -1;
		private CGPoint _lastScrollPoint = CGPoint.Empty;

		#endregion

        /// <summary>
        /// Tool identifiers stored in undo records and returned by getCurrentTool, which derives
        /// them from overlay visibility.
        /// </summary>
        public enum EditorTool
        {
            None = 0,
            Crop = 1,
            SelectErase = 2,
            Clone = 3
        }

        #region Constructors
        /// <summary>
        /// Native-handle constructor used by the runtime; all real setup waits for AwakeFromNib,
        /// when the outlets are connected.
        /// </summary>
        public PEREditorScreenController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Constructor used when the controller is decoded from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public PEREditorScreenController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        /// <summary>
        /// Loads the PEREditorScreen nib from the main bundle.
        /// </summary>
        public PEREditorScreenController() : base("PEREditorScreen", NSBundle.MainBundle)
        {
            Initialize();
        }

        private void Initialize()
        {
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The order here matters. Panel sizes are read before anything can collapse their
        /// constraints, and InitRightPanel must run first because it creates the subpanel
        /// controllers that the SelectedTool setter and OpenImage use. The tool is selected only
        /// after all three panels are initialised.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            _rightPanelWidth = rightPanelWidthConstraint.Constant;
            _bottomPanelHeight = bottomPanelHeightConstraint.Constant;
            InitRightPanel();
            InitMiddlePanel();
            InitBottomPanel();
            // Starts on Select & Erase, replacing whatever InitRightPanel's crop toggle selected.
            SelectedTool = EditorTool.SelectErase;
            // Routes undo-stack changes, clone completion and brush-preview visibility from other
            // code into the handlers below.
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(PERUndoRedoController.kUpdateUndoRedoBtnStateNotification), updateUndoRedoButtonState);
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(kImageShouldCloneNotification), onClonningChangesDone);
            NSNotificationCenter.DefaultCenter.AddObserver(new NSString(kImageShouldDrawnNotification), onBrushSizeChangesOccurred);
        }

        /// <summary>
        /// Typed access to the root view; the cast throws if the root view is not a
        /// PEREditorScreen.
        /// </summary>
        public new PEREditorScreen View
        {
            get { return (PEREditorScreen)base.View; }
        }
        #endregion

        #region Notifications
        private void updateUndoRedoButtonState(NSNotification notification)
        {
            // Button state is read from the shared undo stack on each notification, and
            // NeedsDisplay forces both buttons to redraw with it.
            imageUndoActionBtn.Enabled = PERUndoRedoController.sharedObject().CanUndo();
            imageUndoActionBtn.NeedsDisplay = true;
            imageRedoActionBtn.Enabled = PERUndoRedoController.sharedObject().CanRedo();
            imageRedoActionBtn.NeedsDisplay = true;
        }

        private void onClonningChangesDone(NSNotification notification)
        {
            CurrentImageModified = true;
            // The flag is set before ModifyClone, so the OpenImage call inside it keeps the clone
            // view's strokes and feather instead of clearing them.
            _isClonningInProgress = true;
            ModifyClone();
        }

        private void onBrushSizeChangesOccurred(NSNotification notification)
        {
            NSNumber shouldDraw = (NSNumber)notification.Object;
            // The object is cast to NSNumber without a check; any value other than zero enables
            // the brush preview.
            _shouldDrawCloningBrush = !shouldDraw.Equals((NSNumber)0);
        }
        #endregion

		#region Tools

		//-------------------------------------------  For CLONING  ------------------------------------------//
		#region  CLONING  

		public void DrawCircle(CGRect rectForCenterOfCircle, nfloat currentBrushsize)
        {
            // Any circle already shown is removed first, so at most one preview stays on screen
            // even when the preview is now turned off.
            if (_customView != null)
            {
                eraseCircle();
            }
            if (_shouldDrawCloningBrush)
            {
                // The rect's Location is treated as the circle centre and the square is padded by
                // 2 points per side. For example, centre (100, 100) with brush 20 gives x = y =
                // 100 - 10 - 2 = 88 and a side of 24.
                int deltaSize = 2;
                CGRect rectForCenterOfCircleLocal = new CGRect(rectForCenterOfCircle.Location.X - currentBrushsize / 2 - deltaSize,
                                          rectForCenterOfCircle.Location.Y - currentBrushsize / 2 - deltaSize,
                                          currentBrushsize + (deltaSize * 2),
                                          currentBrushsize + (deltaSize * 2));
                // A square that runs past the right edge is shifted left by the overflow. For
                // example, view width 500 with x 490 and side 24 ends at 514, so x becomes 476.
                // Only the far edges are checked.
                nfloat rectXEnd = rectForCenterOfCircleLocal.X + rectForCenterOfCircleLocal.Width;
                if (rectXEnd > this.View.Bounds.Width)
                {
                    nfloat deltaX = rectXEnd - this.View.Bounds.Width;
                    rectForCenterOfCircleLocal.X -= deltaX;
                }
                nfloat rectYEnd = rectForCenterOfCircleLocal.Y + rectForCenterOfCircleLocal.Height;
                // Same shift for the vertical overflow past the view's height.
                if (rectYEnd > this.View.Bounds.Height)
                {
                    nfloat deltaY = rectYEnd - this.View.Bounds.Height;
                    rectForCenterOfCircleLocal.Y -= deltaY;
                }
                Console.WriteLine("Prev Rect: X= {0}, Y={1}, Width={2}, Height={3}", rectForCenterOfCircleLocal.X,
                                  rectForCenterOfCircleLocal.Y, rectForCenterOfCircleLocal.Width, rectForCenterOfCircleLocal.Height);
                // The square is added above the other subviews so the preview draws over the image
                // and overlays.
                _customView = new CustomView(rectForCenterOfCircleLocal);
                this.View.AddSubview(_customView, NSWindowOrderingMode.Above, null);
            }
        }

        public void eraseCircle()
        {
            // Does nothing when no circle is shown, so callers can call it unconditionally.
            if (_customView != null)
            {
                _customView.Hidden = true;
                _customView.RemoveFromSuperview();
                _customView = null;
            }
        }

        private void ModifySelectErase()
        {
            // Builds a per-pixel mask from the select-erase strokes, runs Inpaint on the current
            // image with it, records undo entries and reopens the result.
            var imgSize = imageDrawingView.ImageSize;
            var maskImg = selectEraseView.MaskImage;

            byte[] data = null;

            // Draw the mask into grayscale bitmap
            CGContext gray;
            var clipRect = CGRect.FromLTRB(0, 0, imgSize.Width, imgSize.Height);

            // The grayscale context is created at the image's pixel size, and data receives its
            // backing bytes, which the loop below reads.
            gray = CGBitmapContextExtensions.CreateGrayscaleBitmapContext((int)imgSize.Width, (int)imgSize.Height, out data);
            // The context is cleared before the mask is drawn, so pixels the mask leaves untouched
            // read as zero.
            gray.ClearRect(clipRect);
            gray.SetLineCap(CGLineCap.Round);
            gray.SetLineJoin(CGLineJoin.Round);
            gray.DrawImage(clipRect, maskImg);

            // Repack from bytes to bool
            var maskData = new bool[(int)imgSize.Width, (int)imgSize.Height];
            {
                // The bytes are read row by row as one byte per pixel, so pixel (x, y) is byte y *
                // width + x. For example, with width 4, pixel (1, 2) is byte 9. Any non-zero byte
                // marks the pixel for erasing.
                int k = 0;
                for (var y = 0; y < (int)imgSize.Height; y++)
                {
                    for (var x = 0; x < (int)imgSize.Width; x++)
                    {
                        byte alpha = data[k++];
                        maskData[x, y] = alpha > 0;
                    }
                }
            }
            var size = 1;

            InvokeOnMainThread(() =>
            {
                // The current image is converted to BGRA8 at the same size as the mask, so mask[x,
                // y] lines up with pixel (x, y).
                var inputMaskedImage = new MaskedImage(imageDrawingView.Image.CGImage.ToBGRA8((int)imgSize.Width, (int)imgSize.Height), maskData);

                var inpaint = new Inpaint();

                inpaint.DoInpaint(inputMaskedImage, size);

                // The inpainted target is read back at the original size and wrapped in an NSImage
                // of the same dimensions.
                var image = inpaint.Target.Image.GetImage((int)imgSize.Width, (int)imgSize.Height);
                var managedBitmap = new NSImage(image, new CGSize(image.Width, image.Height));
                // Two records are pushed in this order: first the stroke image (LastImage) with
                // the pre-erase image, then the erased result built with true. OnUndoActivated and
                // OnRedoActivated step over both records for one select-erase.
                PERUndoRedoController.sharedObject().Add(new PERUndoRedoModel(EditorTool.SelectErase, selectEraseView.LastImage, imageDrawingView.Image.CGImage));
                PERUndoRedoController.sharedObject().Add(new PERUndoRedoModel(EditorTool.SelectErase, managedBitmap.CGImage, true));
                // Zoom and scroll are saved before OpenImage, and the flag makes OpenImage restore
                // them, so the erased image appears at the same spot.
                _isSelectEraseClicked = true;

                _lastZoomLevel = imageDrawingView.Zoom;

                // The strokes are cleared before reopening, so the new image does not start with
                // the old selection.
                selectEraseView.Clear();

                _lastScrollPoint = middlePanelScroller.ContentView.Bounds.Location;

                OpenImage(managedBitmap);
                selectEraseView.LastImage = null;
            });
            // Forces a collection after the large bitmap buffers and mask arrays used above.
            System.GC.Collect();
        }
		#endregion
		#endregion
		#region IBAction Handler
		/// <summary>
		/// Shared handler for ImageModified events from the three subpanels and the clone view.
		/// </summary>
		private void OnImageModified(object sender, EventArgs e)
        {
            CurrentImageModified = true;
        }

        partial void onToggleBottomPanelBtnClick(NSObject sender)
        {
            ToggleBottomPanelVisibility();
        }

        partial void onToggleClonningRightPanelSubpanelBtnClick(NSObject sender)
        {
            ToggleClonningRightPanelSubpanelVisibility();
        }

        partial void onToggleCropRightPanelSubpanelBtnClick(NSObject sender)
        {
            // After the crop subpanel is toggled, the crop view and the subpanel's controls are
            // reset to the Original format in Portrait orientation. ShouldAllowToSetValue is set
            // before those values are assigned.
            ToggleCropRightPanelSubpanelVisibility();
            cropView.ShouldAllowToSetValue = true;
            cropView.Format = CropFormat.Original;
            cropView.Orientation = CropOrientation.Portrait;
            _cropSubpanelController.setFormatOption(CropFormat.Original);
            _cropSubpanelController.setPortraitOption(true);
        }

        partial void onToggleRightPanelBtnClick(NSObject sender)
        {
            ToggleRightPanelVisibility();
        }

        partial void onToggleSelectRightPanelSubpanelBtnClick(NSObject sender)
        {
            ToggleSelectRightPanelSubpanelVisibility();
        }
        #endregion

        #region Methods - Private
        private void ToggleRightPanelVisibility()
        {
            // Goes through the property, which also resizes the layout constraint and syncs the
            // toggle button.
            IsRightPanelVisible = !IsRightPanelVisible;
        }

        private void ToggleBottomPanelVisibility()
        {
            IsBottomPanelVisible = !IsBottomPanelVisible;
        }

        private void ToggleCropRightPanelSubpanelVisibility()
        {
            // Clicking the header of an open subpanel selects None, which closes it; otherwise the
            // crop tool is selected.
            SelectedTool = (IsCropRightPanelSubpanelVisible) ? EditorTool.None : EditorTool.Crop;
        }

        private void ToggleSelectRightPanelSubpanelVisibility()
        {
            // Same toggle rule for Select & Erase: an open subpanel closes, otherwise the tool
            // opens.
            SelectedTool = (IsSelectRightPanelSubpanelVisible) ? EditorTool.None : EditorTool.SelectErase;
        }

        private void ToggleClonningRightPanelSubpanelVisibility()
        {
            // Same toggle rule for the clone tool.
            SelectedTool = (IsClonningRightPanelSubpanelVisible) ? EditorTool.None : EditorTool.Clone;
        }

        /// <summary>
        /// Each concrete tool shows exactly its own overlay and subpanel and hides the other two.
        /// None hides all of them, unless a clone is in progress.
        /// </summary>
        private EditorTool SelectedTool
        {
            set
            {
                _selectedTool = value;
                switch (value)
                {
                    case EditorTool.Crop:
                        // Reassigns the current image to the drawing view so its image setter runs
                        // again before cropping starts.
                        imageDrawingView.Image = imageDrawingView.Image;
                        cropView.Hidden = false;
                        selectEraseView.Hidden = true;
                        cloneView.Hidden = true;
                        IsCropRightPanelSubpanelVisible = true;
                        IsSelectRightPanelSubpanelVisible = IsClonningRightPanelSubpanelVisible = false;
                        // The rotation stored in the crop subpanel is applied to both the crop
                        // view and the drawing view, so a rotation set earlier carries over when
                        // returning to Crop.
                        cropView.Angle = imageDrawingView.Angle = _cropSubpanelController.RotationAngle;
                        selectEraseView.Zoom = imageDrawingView.Zoom;
                        ChangeImageZoomOptions(cropView.MinSize);
                        // Rounds the current factor to a percent, for example 1.234 to 123.
                        // Passing false pushes it back through the drawing view and overlays as
                        // well as the controls.
                        UpdateZoom((int)Math.Round(imageDrawingView.Zoom * 100), false);
                        break;
                    case EditorTool.SelectErase:
                        cropView.Hidden = true;
                        selectEraseView.Hidden = false;
                        cloneView.Hidden = true;
                        IsClonningRightPanelSubpanelVisible = IsCropRightPanelSubpanelVisible = false;
                        IsSelectRightPanelSubpanelVisible = true;
                        break;
                    case EditorTool.Clone:
                        cropView.Hidden = true;
                        selectEraseView.Hidden = true;
                        cloneView.Hidden = false;
                        IsCropRightPanelSubpanelVisible = IsSelectRightPanelSubpanelVisible = false;
                        IsClonningRightPanelSubpanelVisible = true;
                        break;
                    default:
                        // The first None after a clone notification only clears the flag and
                        // leaves the overlays and subpanels as they are.
                        if (!_isClonningInProgress)
                        {
                            cropView.Hidden = true;
                            selectEraseView.Hidden = true;
                            cloneView.Hidden = true;
                            IsSelectRightPanelSubpanelVisible = IsCropRightPanelSubpanelVisible = IsClonningRightPanelSubpanelVisible = false;
                        }
                        else
                        {
                            _isClonningInProgress = false;
                        }
                        break;
                }

            }
            get
            {
                return _selectedTool;
            }
        }

        /**
         * Initialize MiddlePanel
         */
        private void InitMiddlePanel()
        {
            // Forwards each new scroller size to the drawing view.
            this.middlePanelScroller.Resized += (object s, CGSize e) =>
            {
                imageDrawingView.ParentSize = e;
            };

            imageDrawingView.MinZoomChanged += (object sender, float e) =>
                {
                    // Factors become truncated percents for the zoom controls, for example 0.256
                    // becomes 25.
                    this.MinZoom = (int)(e * 100);
                };

            imageDrawingView.MaxZoomChanged += (object sender, float e) =>
                {
                    this.MaxZoom = (int)(e * 100);
                };

            imageDrawingView.ZoomChanged += (object sender, float e) =>
                {
                    // Passing true updates only the slider and stepper, so a zoom that starts in
                    // the drawing view is not written back to it.
                    var zoom = Math.Round(e * 100);
                    UpdateZoom((int)zoom, true);
                };

        }



        /// <summary>
        /// Has no body; the panel visibility setters call it after resizing.
        /// </summary>
        private void InvalidateCropView()
        {
        }

        /**
         * Initialize Right Panel
         */
        private void InitRightPanel()
        {

            // The subpanel controllers are created first, since the toggle, event wiring and
            // constraints below use them.
            _cropSubpanelController = new PERCropSubpanelViewController();
            _selectEraseSubpanelController = new PERSelectEraseSubpanelViewController();
            _cloneSubpanelController = new PERCloneSubpanelViewController();

            // Header titles are localized with ForKey and drawn in 13-point white, left-aligned.
            subpanelCrop.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                                                                          "CROP".ForKey(),
                                                                          13,
                                                                          NSColor.White,
                                                                          NSTextAlignment.Left);
            subpanelClonning.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                                                                          "CLONING TOOL".ForKey(),
                                                                          13,
                                                                          NSColor.White,
                                                                          NSTextAlignment.Left);
            subpanelSelect.AttributedTitle = PERConstants.sharedObject().getAttrStringButtonTitleWhite(
                                                                          "SELECT & ERASE".ForKey(),
                                                                          13,
                                                                          NSColor.White,
                                                                          NSTextAlignment.Left);
            // Each subpanel view is added to its container, then pinned to all four edges with
            // autoresizing-mask constraints turned off.
            cropRightPanelSubpanel.AddSubview(_cropSubpanelController.View);
            selectRightPanelSubpanel.AddSubview(_selectEraseSubpanelController.View);
            cloneRightPanelSubpanel.AddSubview(_cloneSubpanelController.View);

            _cropSubpanelController.View.TranslatesAutoresizingMaskIntoConstraints = false;
            _selectEraseSubpanelController.View.TranslatesAutoresizingMaskIntoConstraints = false;
            _cloneSubpanelController.View.TranslatesAutoresizingMaskIntoConstraints = false;

            cropRightPanelSubpanel.AddConstraints(new NSLayoutConstraint[]{
                NSLayoutConstraint.Create(_cropSubpanelController.View, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, cropRightPanelSubpanel, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_cropSubpanelController.View,
                    NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, cropRightPanelSubpanel,
                    NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(_cropSubpanelController.View,
                    NSLayoutAttribute.Leading, NSLayoutRelation.Equal, cropRightPanelSubpanel,
                    NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(_cropSubpanelController.View, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, cropRightPanelSubpanel, NSLayoutAttribute.Bottom, 1, 0)
            });

            selectRightPanelSubpanel.AddConstraints(new NSLayoutConstraint[]{
                NSLayoutConstraint.Create(_selectEraseSubpanelController.View, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, selectRightPanelSubpanel, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_selectEraseSubpanelController.View,
                    NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, selectRightPanelSubpanel,
                    NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(_selectEraseSubpanelController.View,
                    NSLayoutAttribute.Leading, NSLayoutRelation.Equal, selectRightPanelSubpanel,
                    NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(_selectEraseSubpanelController.View,
                    NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    selectRightPanelSubpanel, NSLayoutAttribute.Bottom, 1, 0)
            });


            cloneRightPanelSubpanel.AddConstraints(new NSLayoutConstraint[]{
                NSLayoutConstraint.Create(_cloneSubpanelController.View, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, cloneRightPanelSubpanel, NSLayoutAttribute.Top, 1f, 0),
                NSLayoutConstraint.Create(_cloneSubpanelController.View,
                    NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, cloneRightPanelSubpanel,
                    NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(_cloneSubpanelController.View,
                    NSLayoutAttribute.Leading, NSLayoutRelation.Equal, cloneRightPanelSubpanel,
                    NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(_cloneSubpanelController.View, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, cloneRightPanelSubpanel, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Selects Crop or None depending on whether the crop subpanel is currently visible;
            // AwakeFromNib selects Select & Erase afterwards.
            ToggleCropRightPanelSubpanelVisibility();

            _selectEraseSubpanelController.SelectEraseToolChanged += ChangeSelectEraseTool;
            _selectEraseSubpanelController.BrushSizeChanged += ChangeSelectEraseBrushSize;
            // The panel took the saved brush size before this handler was attached.
            selectEraseView.BrushSize = (int)PERSettings.SharedInstance.IntForKey(PERSettings.SharedInstance.BrushSliderValueKey);
            // Crop subpanel changes go straight to the crop view and drawing view through the
            // handlers in the Cropping region.
            _cropSubpanelController.FormatChanged += ChangeCropViewFormat;
            _cropSubpanelController.OrientationChanged += ChangeCropViewOrientation;
            _cropSubpanelController.RotationAngleChanged += ChangeImageRotationAngle;
            _cloneSubpanelController.SetOriginClicked += ActivateCloneSetOriginMode;
            _cloneSubpanelController.BrushSizeChanged += ChangeCloneBrushSize;
            _cloneSubpanelController.FeatherChanged += ChangeCloneFeather;

            // The checkbox state decides whether clone strokes use aligned mode; the clone view
            // starts aligned, matching the next line.
            _cloneSubpanelController.CheckBoxAlignedActivated+= OnCheckBoxAlignedActivated;

            this.cloneView.IsAligned = true;

            // All three Done buttons share one handler, which dispatches on SelectedTool.
            _selectEraseSubpanelController.DoneActivated += OnDoneActivated;
            _cropSubpanelController.DoneActivated += OnDoneActivated;
            _cloneSubpanelController.DoneActivated += OnDoneActivated;

            // Any modification reported by a subpanel or the clone view marks the shared image as
            // modified.
            _selectEraseSubpanelController.ImageModified += OnImageModified;
            _cropSubpanelController.ImageModified += OnImageModified;
            _cloneSubpanelController.ImageModified += OnImageModified;
            cloneView.ImageModified += OnImageModified;

            // Undo, redo and save are wired here rather than through nib actions.
            this.imageUndoActionBtn.Activated += OnUndoActivated;
            this.imageRedoActionBtn.Activated += OnRedoActivated;
            this.imageSaveChanges.Activated += OnSaveActivated;
        }

        EditorTool getCurrentTool()
        {
            // The tool is derived from which overlay is visible, not from _selectedTool. Any
            // combination other than exactly one visible overlay gives None.
            if (cropView.Hidden == true && selectEraseView.Hidden == true && cloneView.Hidden == false)
            {
                return EditorTool.Clone;
            }
            else if (cropView.Hidden == true && selectEraseView.Hidden == false && cloneView.Hidden == true)
            {
                return EditorTool.SelectErase;
            }
            else if (cropView.Hidden == false && selectEraseView.Hidden == true && cloneView.Hidden == true)
            {
                return EditorTool.Crop;
            }
            return EditorTool.None;
        }

        /// <summary>
        /// Passes a record of the current state to Undo: the clone view image when Clone is
        /// showing, otherwise the drawing image, plus the drawing image. It then restores what the
        /// returned record describes.
        /// </summary>
        void OnUndoActivated(object sender, EventArgs e)
        {
            if (PERUndoRedoController.sharedObject().CanUndo())
            {
                // The returned record decides the branch. Clone restores the clone strokes,
                // SelectErase restores strokes or the pre-erase image, and any other tool reopens
                // the stored whole image.
                var controllerObject = PERUndoRedoController.sharedObject().Undo(new PERUndoRedoModel(getCurrentTool(), getCurrentTool() == EditorTool.Clone ? cloneView.Image.CGImage : imageDrawingView.Image.CGImage, imageDrawingView.Image.CGImage));
                if (controllerObject != null)
                {
                    if (controllerObject.Tool != EditorTool.Clone)
                    {
                        if (controllerObject.Tool == EditorTool.SelectErase)
                        {
                            // An erased result was recorded together with a preceding stroke
                            // record, so a second Undo is needed to reach the image and mask from
                            // before the erase.
                            if (controllerObject.IsOperationPerformed == true)
                            {
                                var nextObject = PERUndoRedoController.sharedObject().Undo(new PERUndoRedoModel(getCurrentTool(), getCurrentTool() == EditorTool.Clone ? cloneView.Image.CGImage : imageDrawingView.Image.CGImage, imageDrawingView.Image.CGImage));
                                if (nextObject != null)
                                {
                                    if (nextObject.Tool == EditorTool.SelectErase)
                                    {
                                        CGImage controllerObjectImageForNext = nextObject?.Image;
                                        // The pre-erase image is reopened, then its saved strokes
                                        // are put back on the select-erase overlay.
                                        OpenImage(new NSImage(controllerObjectImageForNext, new CGSize(controllerObjectImageForNext.Width, controllerObjectImageForNext.Height)));
                                        selectEraseView.BackToImage(nextObject.MaskImage);
                                    }
                                }
                            }
                            else
                            {
                                // A record without a performed erase holds only strokes, so just
                                // the overlay's mask is restored.
                                selectEraseView.BackToImage(controllerObject.MaskImage);
                            }
                        }
                        else
                        {
                            CGImage controllerObjectImage = controllerObject?.Image;
                            OpenImage(new NSImage(controllerObjectImage, new CGSize(controllerObjectImage.Width, controllerObjectImage.Height)));
                            // After undoing a crop or any other whole-image step, the picture
                            // stays modified while an edit remains to undo.
                            CurrentImageModified = PERUndoRedoController.sharedObject().CanUndo();
                        }
                    }
                    else if (controllerObject.Tool == EditorTool.Clone)
                    { 
                        // The clone view goes back to the recorded mask, then ModifyClone reopens
                        // the clone view's image in the drawing view.
                        cloneView.BackToImage(controllerObject.MaskImage);
                        ModifyClone();
                    }
                }
                // Redraws the screen after any undo branch, including when nothing was returned.
                this.View.NeedsDisplay = true;
            }
        }

        void OnRedoActivated(object sender, EventArgs e)
        {
            if (PERUndoRedoController.sharedObject().CanRedo())
            {
                // Mirrors OnUndoActivated and passes the same current-state record to Redo.
                var controllerObject = PERUndoRedoController.sharedObject().Redo(new PERUndoRedoModel(getCurrentTool(), getCurrentTool() == EditorTool.Clone ? cloneView.Image.CGImage : imageDrawingView.Image.CGImage, imageDrawingView.Image.CGImage));
                if (controllerObject != null)
                {
                    if (controllerObject.Tool != EditorTool.Clone)
                    {
                        if (controllerObject.Tool == EditorTool.SelectErase)
                        {
                            // checkIfNextErasedImage reports whether the next record is an erased
                            // result. If so, a second Redo is needed to reach it, and the overlay
                            // is emptied after the result is reopened.
                            if (PERUndoRedoController.sharedObject().checkIfNextErasedImage() == true)
                            {
                                var nextObject = PERUndoRedoController.sharedObject().Redo(new PERUndoRedoModel(getCurrentTool(), getCurrentTool() == EditorTool.Clone ? cloneView.Image.CGImage : imageDrawingView.Image.CGImage, imageDrawingView.Image.CGImage));
                                if (nextObject != null)
                                {
                                    if (nextObject.Tool == EditorTool.SelectErase)
                                    {
                                        CGImage controllerObjectImageForNext = nextObject?.Image;
                                        OpenImage(new NSImage(controllerObjectImageForNext, new CGSize(controllerObjectImageForNext.Width, controllerObjectImageForNext.Height)));
                                        selectEraseView.BackToImage(null);
                                    }
                                }
                            }
                            else
                            {
                                // Otherwise the overlay is set back to the returned record's
                                // Image.
                                selectEraseView.BackToImage(controllerObject.Image);
                            }
                        }
                        else
                        {
                            CGImage controllerObjectImage = controllerObject?.Image;
                            OpenImage(new NSImage(controllerObjectImage, new CGSize(controllerObjectImage.Width, controllerObjectImage.Height)));
                            // Redo of a whole-image step always leaves the image marked modified.
                            CurrentImageModified = true;
                        }
                    }
                    else if (controllerObject.Tool == EditorTool.Clone)
                    {
                        cloneView.BackToImage(controllerObject.MaskImage);
                        ModifyClone();
                    }
                }
                this.View.NeedsDisplay = true;
            }
        }

        void OnSaveActivated(object sender, EventArgs e)
        {
            // The current image is copied into the shared drawing-view object before the window
            // saves. The browser remembers the selected path first and then refreshes, so the list
            // reflects the save. The window cast throws if the window is not a MainWindow.
            PERImageDrawingView.sharedObject().Image = imageDrawingView.Image.CGImage;
            _fileBrowserController.setLastSelectedImagePath();
            PERImageDrawingView.ShouldClear = false;
            ((MainWindow)this.View.Window).SaveFile();
            _fileBrowserController.RefreshFilesList();
        }

        void OnDoneActivated(object sender, EventArgs e)
        {
            switch (SelectedTool)
            {
                case EditorTool.Clone:                    
                    // The flag is cleared before ModifyClone, so OpenImage resets the clone view's
                    // strokes and feather and redraws the brush preview.
                    _isClonningInProgress = false;                    
                    ModifyClone();
                    // Hides all overlays and subpanels without changing _selectedTool, so the next
                    // toggle click reads visibility and reopens a tool.
                    cropView.Hidden = true;
                    selectEraseView.Hidden = true;
                    cloneView.Hidden = true;
                    IsSelectRightPanelSubpanelVisible = IsCropRightPanelSubpanelVisible = IsClonningRightPanelSubpanelVisible = false;
                    ChangeImageZoomOptions(MinImageDrawingViewSize);
                    break;
                case EditorTool.Crop:
                    ModifyCrop();
                    break;
                case EditorTool.SelectErase:
                    ModifySelectErase();
                    // Posts 0 to the select-erase subpanel's button-state notification after the
                    // erase.
                    NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(0));
                    break;

            }
            // Runs for every selected tool, including None, so pressing Done always marks the
            // image modified.
            CurrentImageModified = true;
            this.View.NeedsDisplay = true;
        }

        /**
         * Master method for clone
         */
        private void ModifyClone()
        {
            // The clone result is the clone view's current image. Zoom and scroll are saved, and
            // the flag makes OpenImage restore them after reopening.
            var clonedImage = cloneView.Image;
            _isSelectEraseClicked = true;

            _lastZoomLevel = imageDrawingView.Zoom;
            _lastScrollPoint = middlePanelScroller.ContentView.Bounds.Location;
            OpenImage(clonedImage);
        }
        
        /**
         * Master method for crop
         */
        private void ModifyCrop()
        {
            // Rotates the four image corners about the centre to get the bounding box, draws the
            // rotated image into a canvas of that size, maps the crop rectangle from view points
            // to canvas pixels and cuts it out.
            var cropRect = cropView.CropRect;
            var rotationAngle = imageDrawingView.Angle;

            CGRect imageRect = new CGRect(CGPoint.Empty, imageDrawingView.ImageSize);
            nfloat imageRectHeight = imageRect.Height;
            nfloat imageRectWidth = imageRect.Width;

            double xCenter = imageRectWidth / 2;
            double yCenter = imageRectHeight / 2;
            var centerPoint = new CGPoint(xCenter, yCenter);
            // For example, rotating a 100x100 image by 45 degrees gives a bounding box of about
            // 141.4 on each side.
            var topLeftPoint = new CGPoint(0, imageRectHeight).RotatePoint(rotationAngle, centerPoint);
            var topRightPoint = new CGPoint(imageRectWidth, imageRectHeight).RotatePoint(rotationAngle, centerPoint);
            var bottomLeftPoint = new CGPoint(0, 0).RotatePoint(rotationAngle, centerPoint);
            var bottomRightPoint = new CGPoint(imageRectWidth, 0).RotatePoint(rotationAngle, centerPoint);
            var points = new List<CGPoint>();
            points.Add(topLeftPoint);
            points.Add(topRightPoint);
            points.Add(bottomRightPoint);
            points.Add(bottomLeftPoint);

            nfloat minXCoordinate = points.Min(p => p.X);
            nfloat maxXCoordinate = points.Max(p => p.X);
            nfloat minYCoordinate = points.Min(p => p.Y);
            nfloat maxYCoordinate = points.Max(p => p.Y);

            double rotatedWidth = Math.Abs(maxXCoordinate - minXCoordinate);
            double rotatedHeight = Math.Abs(maxYCoordinate - minYCoordinate);
            // Offsets that place the original rectangle inside the box. In the 45-degree example
            // each is (141.4 - 100) / 2, about 20.7, which centres the image.
            var originX = (Math.Abs(rotatedWidth - imageRectWidth)) / 2;
            var originY = (Math.Abs(rotatedHeight - imageRectHeight)) / 2;
            var newImageRect = new CGRect(CGPoint.Empty, new CGSize(rotatedWidth, rotatedHeight));
            var managedBitmapImage = new NSImage(newImageRect.Size);
            // Drawing below goes into managedBitmapImage until UnlockFocus.
            managedBitmapImage.LockFocus();
            // The canvas is filled first, so any corner of the bounding box that the rotated image
            // does not cover stays transparent in the output.
            NSColor.Clear.SetFill();
            NSGraphicsContext.CurrentContext.CGContext.FillRect(newImageRect);
            // Moves the origin to the canvas centre, rotates by the negated angle and moves back,
            // so the image turns about the centre. Concat applies this to the current context
            // before Draw; the using block disposes the transform.
            using (NSAffineTransform nsAffineTransform = new NSAffineTransform())
            {
                nsAffineTransform.Translate(newImageRect.GetMidX(), newImageRect.GetMidY());
                nsAffineTransform.RotateByDegrees(-rotationAngle);
                nsAffineTransform.Translate(-newImageRect.GetMidX(), -newImageRect.GetMidY());
                nsAffineTransform.Concat();
                imageDrawingView.Image.Draw(new CGRect(originX, originY, (double)imageRectWidth, (double)imageRectHeight));
            }

            // Ends drawing into the canvas; its CGImage is what the crop rectangle cuts from.
            managedBitmapImage.UnlockFocus();

            // View points are turned into image pixels using the ratio of the side that the rotated
            // image fills, the larger one. For example, a bounding height of 2000 in a
            // 500-point-high view gives 4, so a 100-point crop becomes 400 pixels.
            double viewToImageSizeMultiplier = Math.Max(rotatedHeight / imageDrawingView.Bounds.Height, rotatedWidth / imageDrawingView.Bounds.Width);
            // This is the empty margin on each side when the scaled image is narrower than the
            // view. For example, a view 800 wide and an image 3000 wide at ratio 4 (750 points)
            // give 25 points, which are taken off the crop X before it is scaled; the same holds
            // for Y when the image is shorter than the view.
            double adjustmentOffset = ((imageDrawingView.Bounds.Width - (rotatedWidth / viewToImageSizeMultiplier)) / 2);
            double adjustmentOffsetY = ((imageDrawingView.Bounds.Height - (rotatedHeight / viewToImageSizeMultiplier)) / 2);

            // Crop size in canvas pixels, rounded; for example a 100-point width at ratio 4 gives
            // 400.
            int adjustedCropWidth = (int)Math.Round(cropRect.Width * viewToImageSizeMultiplier);
            int adjustedCropHeight = (int)Math.Round(cropRect.Height * viewToImageSizeMultiplier);

            // A crop that rounds below one pixel in either direction reopens the last crop result,
            // if any, and pushes no undo record.
            if (adjustedCropWidth < 1 || adjustedCropHeight < 1)
            {
                if (_lastCroppedImage != null)
                {
                    OpenImage(_lastCroppedImage);
                    // The display model's angle is reset to 0 when the last crop is reopened.
                    DisplayingImageModel.Instance.Angle = 0;
                }
            }
            else
            {
                // The margin is taken off the crop origin before scaling, so view point (cropX,
                // cropY) maps into the canvas. WithImageInRect then cuts that pixel rectangle.
                var croppedImageRect = new CGRect((double)(cropRect.X - adjustmentOffset) * viewToImageSizeMultiplier, (double)(cropRect.Y - adjustmentOffsetY) * viewToImageSizeMultiplier, (double)(adjustedCropWidth), (double)(adjustedCropHeight));
                managedBitmapImage = new NSImage(managedBitmapImage.CGImage.WithImageInRect(croppedImageRect), croppedImageRect.Size);
                // The undo record holds the image from before the crop and must be pushed before
                // OpenImage replaces it.
                PERUndoRedoController.sharedObject().Add(new PERUndoRedoModel(EditorTool.Crop, imageDrawingView.Image.CGImage));
                _lastCroppedImage = managedBitmapImage;
                OpenImage(managedBitmapImage);
                // The rotation is now drawn into the pixels, so the display angle goes back to 0.
                DisplayingImageModel.Instance.Angle = 0;
            }
            
            // Forces a collection after the full-size canvas and cropped bitmap.
            GC.Collect();
        }

        #endregion

        #region Cropping
        private void ChangeImageRotationAngle(object sender, int e)
        {
            var displayingImageModel = DisplayingImageModel.Instance;
            // One angle drives the crop view, the drawing view and the shared display model.
            cropView.Angle = imageDrawingView.Angle = e;
            displayingImageModel.Angle = e;
        }

        private void ChangeCropViewFormat(object sender, CropFormat e)
        {
            // Applies the chosen format to the crop view.
            cropView.Format = e;
            ChangeImageZoomOptions(cropView.MinSize);
        }

        private void ChangeCropViewOrientation(object sender, CropOrientation e)
        {
            // Changing orientation clears the current crop and sets the format back to Original on
            // both the crop view and the subpanel.
            cropView.Orientation = e;
			cropView.Clear(); 
			cropView.Format = CropFormat.Original;
            _cropSubpanelController.CropFormat = CropFormat.Original;
            ChangeImageZoomOptions(cropView.MinSize);
        }
        #endregion

        #region SelectErase
        private void ChangeSelectEraseBrushSize(object sender, int newSize)
        {
            // Sets the size, then shows a preview circle at the rectangle the subpanel returns for
            // this view. The circle uses the size read back from the overlay.
            selectEraseView.BrushSize = newSize;

            CGRect rectForCenterOfCircle = _selectEraseSubpanelController.RelativeBrushSliderMidPoint(this.View);
            nfloat currentBrushsize = selectEraseView.CurrentBrushSize;
            DrawCircle(rectForCenterOfCircle, currentBrushsize);
        }
        #endregion
        #region Clone
        private void ChangeSelectEraseTool(object sender, SelectEraseInternalViewController.SelectEraseTool selectedTool)
        {
            // Passes the subpanel's sub-tool choice straight to the overlay.
            selectEraseView.SelectedTool = selectedTool;
        }

        private void ActivateCloneSetOriginMode(object sender, EventArgs e)
        {
            // Puts the clone view into origin-setting mode for its next input.
            cloneView.OriginSetting = true;
        }

        private void OnCheckBoxAlignedActivated(object sender, EventArgs e)
        {
            // The sender is cast to NSButton; any state other than On or Off leaves the aligned
            // setting unchanged.
            if (((NSButton)sender).State == NSCellStateValue.On)
            {
                cloneView.IsAligned = true;
            }
            else if(((NSButton)sender).State == NSCellStateValue.Off)
            {
                cloneView.IsAligned = false;
            }
        }

        private void ChangeCloneBrushSize(object sender, int e)
        {
            // Also called by OpenImage with the subpanel's size. The preview draws only while
            // _shouldDrawCloningBrush is set.
            cloneView.BrushSize = e;

            CGRect rectForCenterOfCircle = _cloneSubpanelController.RelativeBrushSliderMidPoint(this.View);
            nfloat currentBrushsize = cloneView.CurrentBrushSize;
            DrawCircle(rectForCenterOfCircle, currentBrushsize);
        }

        private void ChangeCloneFeather(object sender, int e)
        {
            // Passes the feather value straight to the clone view.
            cloneView.Feather = e;
        }
        #endregion
        #region Public methods

        public bool IsBottomPanelVisible
        {
            get { return !bottomPanel.Hidden; }
            set
            {
                // Hiding sets the constraint to 0 and showing restores the saved height. The
                // button state is taken from the getter after Hidden changes, so it matches the
                // panel.
                bottomPanel.Hidden = !value;
                bottomPanelHeightConstraint.Constant = value ? _bottomPanelHeight : 0;
                toggleBottomPanelViewBtn.State = IsBottomPanelVisible ? NSCellStateValue.On : NSCellStateValue.Off;
                InvalidateCropView();
            }
        }

        public bool IsRightPanelVisible
        {
            get { return !rightPanel.Hidden; }
            set
            {
                // Same pattern for the right panel, using the saved width.
                rightPanel.Hidden = !value;
                rightPanelWidthConstraint.Constant = value ? _rightPanelWidth : 0;
                toggleRightPanelViewBtn.State = IsRightPanelVisible ? NSCellStateValue.On : NSCellStateValue.Off;
                InvalidateCropView();
            }
        }

        public bool IsCropRightPanelSubpanelVisible
        {
            get { return !cropRightPanelSubpanel.Hidden; }
            set
            {
                // The height constraint is active only while the subpanel is hidden, which
                // collapses it; the header button's state follows visibility.
                cropRightPanelSubpanel.Hidden = !value;
                cropRightPanelSubpanelHeightConstaint.Active = !value;
                subpanelCrop.State = value ? NSCellStateValue.On : NSCellStateValue.Off;
            }
        }

        public bool IsSelectRightPanelSubpanelVisible
        {
            get { return !selectRightPanelSubpanel.Hidden; }
            set
            {
                // Same pattern for the Select & Erase subpanel.
                selectRightPanelSubpanel.Hidden = !value;
                selectRightPanelSubpanelHeightConstraint.Active = !value;
                subpanelSelect.State = value ? NSCellStateValue.On : NSCellStateValue.Off;
            }
        }

        public bool IsClonningRightPanelSubpanelVisible
        {
            get { return !cloneRightPanelSubpanel.Hidden; }
            set
            {
                // Same pattern for the clone subpanel.
                cloneRightPanelSubpanel.Hidden = !value;
                cloneRightPanelSubpanelHeightConstraint.Active = !value;
                subpanelClonning.State = value ? NSCellStateValue.On : NSCellStateValue.Off;
            }
        }

        public CGSize MinImageDrawingViewSize
        {
            // Fixed 100x100 size passed to ChangeImageZoomOptions when cloning finishes.
            get { return new CGSize(100, 100); }
        }
        public bool CurrentImageModified
        {
            // The flag lives in the shared drawing-view object, so every reader sees the same
            // value; only this controller sets it through this property.
            get { return PERImageDrawingView.sharedObject().IsModified; }
            private set { PERImageDrawingView.sharedObject().IsModified = value; }
        }

       
        public void OpenImage(NSImage image)
        {
            // The shared object gets the image first, because its ImageWidth and ImageHeight give
            // the size used for the NSImages below.
            PERImageDrawingView.sharedObject().Image = image.CGImage;

            // Runs pending layout in the scroller before the drawing view takes the new image.
            middlePanelScroller.ContentView.LayoutSubtreeIfNeeded();

            imageDrawingView.Image = new NSImage(image.CGImage, new CGSize(PERImageDrawingView.sharedObject().ImageWidth, PERImageDrawingView.sharedObject().ImageHeight));
            DisplayingImageModel.Instance.Image = new NSImage(image.CGImage, new CGSize(PERImageDrawingView.sharedObject().ImageWidth, PERImageDrawingView.sharedObject().ImageHeight));
            // Both overlays take the drawing view's image size, so their coordinates match the new
            // image.
            selectEraseView.ImageSize = cropView.ImageSize = imageDrawingView.ImageSize;
            cropView.Clear();
            selectEraseView.SelectedTool = _selectEraseSubpanelController.SelectedTool;
            // During a clone the clone view keeps its strokes and feather; otherwise it is cleared
            // and reloaded with the subpanel's feather.
            if (!_isClonningInProgress)
            {
                cloneView.Clear();
                cloneView.Feather = _cloneSubpanelController.Feather;
            }
            cloneView.Image = imageDrawingView.Image;

            if (_isSelectEraseClicked)
            {
                // Puts back the zoom and scroll saved by the edit that produced this image.
                // ReflectScrolledClipView updates the scroll bars to the new position.
                imageDrawingView.Zoom = _lastZoomLevel;
                _isSelectEraseClicked = false;

                middlePanelScroller.ContentView.ScrollToPoint(_lastScrollPoint);
                middlePanelScroller.ReflectScrolledClipView(middlePanelScroller.ContentView);
            }

            // The slider and stepper ranges are updated before UpdateZoom writes the current value
            // into them.
            MinZoom = (int)(imageDrawingView.MinZoom * 100);
            MaxZoom = (int)(imageDrawingView.MaxZoom * 100);
            selectEraseView.Zoom = imageDrawingView.Zoom;
            // Passing false writes the zoom back through the drawing view and the overlays.
            UpdateZoom((int)Math.Round(imageDrawingView.Zoom * 100), false);
            if (!_isClonningInProgress)
            {
                ChangeCloneBrushSize(this, _cloneSubpanelController.BrushSize);
            }

            // Every opened image starts with the Original crop format on the crop view and the
            // subpanel.
            cropView.Format = CropFormat.Original;
            _cropSubpanelController.CropFormat = CropFormat.Original;

            // Posts 0 to the select-erase subpanel's button-state notification after each open.
            NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(0));
        }

        public void OpenImage(NSUrl filepath)
        {
            // Selects the file in the browser, clears leftover strokes and resets the clone flag,
            // so the new image starts with empty overlays.
            _fileBrowserController.setSelectedFile(Path.GetDirectoryName(filepath.Path), filepath.Path);
            selectEraseView.Clear();
            _isClonningInProgress = false;
            OpenImage(new NSImage(filepath));
            
            // Undo history and the modified flag are reset after loading, so a newly opened file
            // starts unmodified with nothing to undo.
            PERUndoRedoController.sharedObject().Clear();
            CurrentImageModified = false;
        }

        #endregion

        #region Bottom Panel

        /**
         * Initialize FileBrowser
         */
        private void InitBottomPanel()
        {
            // Creates the file browser and pins its view to all four edges of the bottom
            // container.
            _fileBrowserController = new FileBrowserViewController();
            FileBrowserView view = _fileBrowserController.View;
            this.bottomPanelFileBrowser.AddSubview(view);
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            bottomPanelFileBrowser.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Top,   NSLayoutRelation.Equal, bottomPanelFileBrowser, NSLayoutAttribute.Top, 1, 0));
            bottomPanelFileBrowser.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, bottomPanelFileBrowser, NSLayoutAttribute.Bottom, 1, 0));
            bottomPanelFileBrowser.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, bottomPanelFileBrowser, NSLayoutAttribute.Left,  1, 0));
            bottomPanelFileBrowser.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bottomPanelFileBrowser, NSLayoutAttribute.Right, 1, 0));

            imageFullscreenMode.Activated += (sender, e) =>
            {
                // Both panels take the negation of the right panel's visibility, so they end in
                // the same state even if they differed.
                IsBottomPanelVisible = IsRightPanelVisible = !IsRightPanelVisible;
            };


            imageZoomSlider.Activated += (sender, e) =>
            {
                // Limits each slider event to 40 percent from _lastZoom. A larger jump moves
                // _lastZoom by 40 toward the target, then applies one above and one below it, so
                // the last value set is one less. For example, from 100 with the slider at 200,
                // 141 and then 139 are applied.
                int maxZoomStep = 40;
                var zoomDelta = imageZoomSlider.IntValue - _lastZoom;

                if (zoomDelta < 0)
                {
                    if (zoomDelta * -1 > maxZoomStep)
                    {
                        _lastZoom = _lastZoom - maxZoomStep;
                        Zoom = _lastZoom + 1;
                        Zoom = _lastZoom - 1;
                    }
                    else
                    {
                        // Within the limit, the slider value plus one and then minus one are
                        // applied, so the final zoom is one below the slider position.
                        Zoom = imageZoomSlider.IntValue + 1;
                        Zoom = imageZoomSlider.IntValue - 1;
                    }
                }
                else
                {
                    if (zoomDelta > maxZoomStep)
                    {
                        _lastZoom = _lastZoom + maxZoomStep;
                        Zoom = _lastZoom + 1;
                        Zoom = _lastZoom - 1;
                    }
                    else
                    {
                        Zoom = imageZoomSlider.IntValue + 1;
                        Zoom = imageZoomSlider.IntValue - 1;
                    }
                }
            };

            // Shows the stepper value followed by a percent sign.
            imageZoomStepper.FormatString = "{0}%";
            imageZoomStepper.Activated += (sender, e) =>
            {
                // The stepper value is applied directly, with no step limit.
                Zoom = imageZoomStepper.Value;
            };

        }

        private void ChangeImageZoomOptions(CGSize minSize)
        {
            var imageWidth = minSize.Width;
            var imageHeight = minSize.Height;
            var width = imageDrawingView.ImageSize.Width;
            var height = imageDrawingView.ImageSize.Height;
                
            var minZoom = Math.Max((imageWidth/width), (imageHeight/height));
        }

        /// <summary>
        /// Write-only: sets the same lower bound on the slider and the stepper.
        /// </summary>
        public int MinZoom
        {
            set
            {
                this.imageZoomSlider.MinValue = this.imageZoomStepper.MinValue = value;
            }
        }
        /// <summary>
        /// Write-only: sets the same upper bound on the slider and the stepper.
        /// </summary>
        public int MaxZoom
        {
            set
            {
                this.imageZoomSlider.MaxValue = this.imageZoomStepper.MaxValue = value;
            }
        }

        /// <summary>
        /// Write-only: passes false, so the drawing view and overlays follow as well as the
        /// controls.
        /// </summary>
        public int Zoom
        {
            set
            {
                UpdateZoom(value, false);
            }
        }

        /// <summary>
        /// Keeps _lastZoom as the previous value by reading whichever control does not already show
        /// the new zoom, then writes zoom into both. For example, with the slider at 150 after a
        /// drag and the stepper at 120, zoom 150 sets _lastZoom to 120.
        /// </summary>
        private void UpdateZoom(int zoom, bool withoutImageDrawingView = true)
        {
            if (zoom == this.imageZoomSlider.IntValue)
            {
                _lastZoom = this.imageZoomStepper.Value;
            }

            else if (zoom == this.imageZoomStepper.Value)
            {
                _lastZoom = this.imageZoomSlider.IntValue;
            }

            else if (this.imageZoomSlider.IntValue == this.imageZoomStepper.Value)
            {
                _lastZoom = this.imageZoomSlider.IntValue;
            }

            this.imageZoomSlider.IntValue = this.imageZoomStepper.Value = zoom;

            // The default of true updates only the controls; callers pass false to also zoom the
            // image.
            if (!withoutImageDrawingView)
            {
                // The drawing view and the erase and clone overlays get the same factor, for
                // example 150 becoming 1.5, so strokes line up with the image. The overlays
                // take it after the drawing view has clamped it to its zoom range.
                imageDrawingView.Zoom = zoom / 100f;
                selectEraseView.Zoom = cloneView.Zoom = imageDrawingView.Zoom;
            }
        }
        #endregion

    }
}
