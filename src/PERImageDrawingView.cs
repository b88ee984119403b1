/*
 * An AppKit view that loads an image from a URL, draws it scaled and panned inside its bounds, and
 * sends mouse input, converted to image pixel coordinates, to whichever of its erase, clone or
 * crop tools is selected. The zoom fraction and pan offsets feed resetViewFrame, which computes
 * ImageRect; DrawRect, hit-testing and point conversion all read that layout. Before each edit, a
 * snapshot of the current image and erase mask is pushed to the shared undo controller, and the
 * undo and redo notifications restore those snapshots through the Image setter. Assigning an image
 * of a new size resizes every tool and refits the zoom.
 */
using System;
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;

namespace PhotoEraser.Mac {
	/// <summary>
	/// The Register attribute exposes the class to the Objective-C runtime under this name, so nibs
	/// and storyboards can create it.
	/// </summary>
	[Register("PERImageDrawingView")]
    public class PERImageDrawingView : NSView {
        public PERSelectAndEraseTool SelectAndEraseTool { get; private set; }
        public PERCloneTool CloneTool { get; private set; }
        public PERCropTool CropTool { get; private set; }
        /// <summary>
        /// Mouse handlers do nothing while this is null. It starts as CropTool.
        /// </summary>
        public PERTool SelectedTool { get; set; }

        /// <summary>
        /// Creates the instance lazily with the parameterless constructor on the first call and
        /// returns that same object afterwards. Views built by the other constructors are not
        /// stored here.
        /// </summary>
        public static PERImageDrawingView sharedObject() {
            if (singleInstance == null)
                singleInstance = new PERImageDrawingView();
            return singleInstance;
        }

        // Private fields
        private NSUrl _fileUrl;
        private CGImage _image;
        private NSTrackingArea _tracking;
        /// <summary>
        /// Set by MouseDown when the press lands inside a loaded image; MouseDragged and MouseUp
        /// return early while it is false.
        /// </summary>
        private bool _allowDrawing = false;

        /// <summary>
        /// Where the image's origin sits in view coordinates. resetViewFrame recomputes it from the
        /// frame, the scaled size and the pan.
        /// </summary>
        private nfloat _scaledImageOriginX = 0;
        private nfloat _scaledImageOriginY = 0;
        /// <summary>
        /// Pan offset in image units; multiplying it by _zoomScale gives view points.
        /// resetViewFrame clamps it.
        /// </summary>
        private nfloat _shiftImageOriginX = 0;
        private nfloat _shiftImageOriginY = 0;
        /// <summary>
        /// Image size in view points after zooming. It holds -1 until the first layout.
        /// </summary>
        private nfloat _scaledImageWidth = -1;
        private nfloat _scaledImageHeight = -1;

        /// <summary>
        /// Pixel size of the current image, -1 until an image loads.
        /// </summary>
        private int _imageWidth = -1;
        private int _imageHeight = -1;
        /// <summary>
        /// Zoom as a fraction, where 1.0 means 100%. The public ZoomScale property exposes it as a
        /// percentage.
        /// </summary>
        private float _zoomScale = 1.0f;

        private NSProgressIndicator _spinner;

        private PERUndoRedoController _undoRedoController;
        private bool _isModified;

        /// <summary>
        /// Converts between the fraction and the percentage. ZOOM_SCALE_MAX caps only the
        /// aspect-fit result.
        /// </summary>
        private int ZOOM_SCALE_100 = 100;
        private int ZOOM_SCALE_MAX = 400;

        private CGRect _rect;

        // MARK: - View life cycle

        public PERImageDrawingView() : base() {
            initialize();
        }

        public PERImageDrawingView(CGRect frame) : base(frame) {
            initialize();
        }

	    /// <summary>
	    /// Every constructor calls this. The tools must exist before SelectedTool is assigned, and
	    /// the undo controller is the shared instance, not one per view.
	    /// </summary>
	    private void initialize() {
	        this.SelectAndEraseTool = new PERSelectAndEraseTool();
            this.CloneTool = new PERCloneTool();
            this.CropTool = new PERCropTool();

	        this.SelectedTool = this.CropTool;

	        // With this policy the layer redraws only when NeedsDisplay is set, which is why every
	        // change below sets NeedsDisplay to true.
	        this.LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.OnSetNeedsDisplay;

	        registerObservers();

            this._undoRedoController = PERUndoRedoController.sharedObject();
        }

	    private void reset() {
            
        }

        /// <summary>
        /// The observers are registered without an object filter, so a frame-change notification
        /// from any view re-runs the layout here.
        /// </summary>
        private void registerObservers() {
            NSNotificationCenter center = NSNotificationCenter.DefaultCenter;
            center.AddObserver(new NSString(MainWindow.kUndoTappedNotification), undoChanges);
            center.AddObserver(new NSString(MainWindow.kRedoTappedNotification), redoChanges);
            center.AddObserver(NSView.FrameChangedNotification, ResetViewFrame);
        }

        /// <summary>
        /// Used when the view is created from native code or a nib; it goes through the same
        /// initialize.
        /// </summary>
        public PERImageDrawingView(IntPtr handle) : base(handle) {
            initialize();
        }

        // MARK: - Public Getters & Setters

        public int ImageHeight { get { return _imageHeight; } }
        public int ImageWidth { get { return _imageWidth; } }

        /// <summary>
        /// A notification is posted only when the value becomes true; setting it to false is
        /// silent.
        /// </summary>
        public bool IsModified { 
            get {
                return _isModified;
            }
            set {
                this._isModified = value;
                if (_isModified)
                    NSNotificationCenter.DefaultCenter.PostNotificationName(kImageIsModifiedNotification, this);
            }
        }

        public double AspectRatio
        {
            get
            {
                // Width divided by height, for example 1920x1080 gives about 1.78. A zero height
                // gives 0.
                return _imageHeight == 0 ? 0 : (double)_imageWidth / _imageHeight;
            }
        }

        public NSUrl FilePath {
            get {
                return _fileUrl;
            }
        }

        /// <summary>
        /// The zoom notification carries the fraction, for example 1.5 for 150%, not the
        /// percentage.
        /// </summary>
        public static string kZoomScaleChangedNotification = "ZoomScaleChangedNotification";
        public static string kImageIsModifiedNotification = "ImageModifiedNotification";

        /// <summary>
        /// Loads a file as the current image, resets the pan and clears the modified flag. When
        /// ShouldClear is false, the undo history survives this one load and the flag returns to
        /// true.
        /// </summary>
        public void SetImage(NSUrl fileUrl) {
            this._fileUrl = fileUrl;
            this.IsModified = false;
            this._shiftImageOriginX = 0;
            this._shiftImageOriginY = 0;

            if (ShouldClear) {
                _undoRedoController.Clear();
            } else {
                ShouldClear = true;
            }

	        try {
                NSImage image = new NSImage(NSData.FromUrl(fileUrl));
                this._image = image.CGImage;
                _image.GetSize(ref _imageWidth, ref _imageHeight);

                // Each tool is resized from the new pixel size before the layout runs, so later
                // mouse points map onto matching buffers.
                SelectAndEraseTool.SetSize(_imageWidth, _imageHeight);
                CloneTool.Image = _image;
                CloneTool.ResetSource();
                CropTool.ImageSize = new CGSize(_imageWidth, _imageHeight);
                resetViewFrame();

                // The finally block still runs after this return, so a successful load also refits
                // the zoom.
                return;
		    } catch (Exception) {
                // On failure every tool is reset to an empty state and an alert sheet is shown on
                // the window. The old width and height stay in the fields.
                _image = null;
                SelectAndEraseTool.Reset();
                CloneTool.Image = _image;
                CloneTool.ResetSource();
                CropTool.ImageSize = CGSize.Empty;
                CropTool.AspectRatio = 1;
                NSAlert alert = new NSAlert()
                {
                    AlertStyle = NSAlertStyle.Critical,
                    MessageText = String.Format("The file {0} could not be opened.".ForKey(), fileUrl.LastPathComponent),
                    InformativeText = "It may be damaged or use a file format that Photo Eraser doesn’t recognize.".ForKey()
                };
                alert.BeginSheet(this.Window);
            }

            finally {
                // This runs on both paths. With no image the fit returns 100, and the ZoomScale
                // setter re-lays out the view and posts the zoom notification.
                this.ZoomScale = ZoomScaleAspectFitToView;
            }
        }

        public CGImage Image {
            get {
                // Returns null when there is no image or when both stored dimensions are
                // non-positive.
                return (_image == null || (_imageHeight <= 0 && _imageWidth <= 0)) ? null : _image;
            }
            set {
                // The clone tool always gets the new image. When the size matches the old one, the
                // zoom and pan are kept; otherwise the crop and erase tools are resized and the
                // zoom refits.
                this._image = value;
                CloneTool.Image = _image;
                if (_image == null)
                    CloneTool.ResetSource();
                int currentWidth = 0;
                int currentHeight = 0;
                _image.GetSize(ref currentWidth, ref currentHeight);
                if (currentWidth != _imageWidth || currentHeight != _imageHeight) {
                    this._imageWidth = currentWidth;
                    this._imageHeight = currentHeight;
                    CropTool.ImageSize = new CGSize(_imageWidth, _imageHeight);
                    SelectAndEraseTool.SetSize(_imageWidth, _imageHeight);
                    this.ZoomScale = ZoomScaleAspectFitToView;
                }
            }
        }

        /// <summary>
        /// Pushes the snapshot before erasing, so undo returns the image and mask as they were
        /// before the erase. The work runs on the main thread.
        /// </summary>
        public void Erase() {
            if (_image != null) {
                InvokeOnMainThread(() => {
                    _undoRedoController.Add(createUndoRedoObject());
                    this.startSpinner();
                    this.Image = SelectAndEraseTool.Erase(this._image);
                    this.NeedsDisplay = true;
                    this.stopSpinner();
                });
            }
        }

        public void Crop() {
            if (_image != null) {
                InvokeOnMainThread(() => {
                    _undoRedoController.Add(createUndoRedoObject());
                    this.startSpinner();
                    // A crop usually changes the pixel size, so the Image setter then resizes the
                    // tools and refits the zoom.
                    this.Image = CropTool.CroppedImage(this._image, new CGSize(_imageWidth, _imageHeight));
                    this.NeedsDisplay = true;
                    this.stopSpinner();
                });
            }
        }


        // MARK: - Drawing

        public CGRect ImageRect {
            get {
                return _rect;
            }
            // ImageRectChanged is raised on every assignment, even when the rectangle is
            // unchanged.
            set {
                _rect = value;
                ImageRectChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Draws the whole image scaled into ImageRect and ignores dirtyRect.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect) {
            if (_image != null) {
                var context = NSGraphicsContext.CurrentContext.GraphicsPort.AsBitmapContext();
                context.DrawImage(ImageRect, _image);
            }
        }

        
        // MARK: - Zooming image operations

        public void ResetViewFrame(NSNotification notification) {
        	resetViewFrame();
        }

        /// <summary>
        /// Computes the scaled size as floor(pixels × zoom) and clamps the pan so a
        /// larger-than-view image never uncovers a gap on the panned side. For example, a 2000 px
        /// wide image at zoom 1.0 in a 1000 pt frame with Bounds.X 0 overflows by 1000; the pan
        /// limits are -500..500, so a pan of 800 becomes 500 and originX = (1000-2000)/2 - 500 =
        /// -1000, putting the image's right edge at the view's right edge.
        /// </summary>
        private void resetViewFrame() {
            this._scaledImageWidth = (nfloat)Math.Floor(_imageWidth * _zoomScale);
            this._scaledImageHeight = (nfloat)Math.Floor(_imageHeight * _zoomScale);

            // A zero zoom falls back to fitting the bounds height while keeping the aspect ratio.
            if (Math.Abs(_zoomScale) < float.Epsilon) {
                nfloat widthToHeightRatio = (nfloat)_imageWidth / (nfloat)_imageHeight;
                this._scaledImageHeight = this.Bounds.Height;
                this._scaledImageWidth = this.Bounds.Height * widthToHeightRatio;
            }

            if (this.Frame.Width < _scaledImageWidth) {
                if (_shiftImageOriginX * _zoomScale < (this.Bounds.X - (_scaledImageWidth - this.Frame.Width) / 2)) {
                    _shiftImageOriginX = (this.Bounds.X - (_scaledImageWidth - this.Frame.Width) / 2) / _zoomScale;
                } else if (_shiftImageOriginX * _zoomScale > ((_scaledImageWidth - this.Frame.Width) / 2)) {
                    _shiftImageOriginX = (_scaledImageWidth - this.Frame.Width) / (2 * _zoomScale);
                }
            } else {
                // When the image fits the frame on this axis, the pan is dropped and the image is
                // centred.
                _shiftImageOriginX = 0;
            }

            if (this.Frame.Height < _scaledImageHeight) {
                if (_shiftImageOriginY * _zoomScale < (this.Bounds.Y - (_scaledImageHeight - this.Frame.Height) / 2)) {
                    _shiftImageOriginY = (this.Bounds.Y - (_scaledImageHeight - this.Frame.Height) / 2) / _zoomScale;
                } else if (_shiftImageOriginY * _zoomScale > ((_scaledImageHeight - this.Frame.Height) / 2)) {
                    _shiftImageOriginY = (_scaledImageHeight - this.Frame.Height) / (2 * _zoomScale);
                }
            } else {
                _shiftImageOriginY = 0;
            }
            // The centring offset minus the pan converted to points, for example (800-1000)/2 - 0
            // = -100.
            this._scaledImageOriginX = this.Bounds.X + (this.Frame.Width - _scaledImageWidth) / 2 - _shiftImageOriginX * _zoomScale;
            this._scaledImageOriginY = this.Bounds.Y + (this.Frame.Height - _scaledImageHeight) / 2 - _shiftImageOriginY * _zoomScale;
            ImageRect = new CGRect(_scaledImageOriginX, _scaledImageOriginY, _scaledImageWidth, _scaledImageHeight);
            NeedsDisplay = true;
        }

        public event EventHandler ImageRectChanged;

        public void startSpinner() {
        }

        public void stopSpinner() {
        }

        /// <summary>
        /// Percent scale. For example, setting 150 stores 1.5, re-lays out the view and posts 1.5.
        /// </summary>
        public float ZoomScale {
            get {
                return _zoomScale * ZOOM_SCALE_100;
            }
            set {
                this._zoomScale = value / ZOOM_SCALE_100;
                this.resetViewFrame();
                NSNotificationCenter.DefaultCenter.PostNotificationName(kZoomScaleChangedNotification, NSNumber.FromFloat(_zoomScale));
            }
        }

        /// <summary>
        /// Steps up to the next entry in the zoom table.
        /// </summary>
        public void ZoomIn() {
            this.checkAndUpdateZoomScaleInRange(false);
        }

        /// <summary>
        /// Steps down to the previous entry in the zoom table.
        /// </summary>
        public void ZoomOut() {
            this.checkAndUpdateZoomScaleInRange(true);
        }

        /// <summary>
        /// ShiftImageOrigin(0, 0) adds nothing; it only re-clamps the pan and lays out again. At
        /// 100, zooming out matches higher == 100 at 66.7 → 100 and goes to 66.7, while zooming in
        /// skips that step and lands in [100, 150), going to 150. At 80, zooming in gives 100 and
        /// zooming out gives 66.7.
        /// </summary>
        private void checkAndUpdateZoomScaleInRange(bool useLower) {
            if (_image != null) {
                this.ShiftImageOrigin(0, 0);

                float[] zoomScales = {6.3f, 12.5f, 25, 33.3f, 50, 66.7f, 100, 150, 200, 250, 300, 350, 400};
                int lastIndex = zoomScales.Length - 1;
                // Any scale at or below the smallest step, such as an aspect fit of 3, becomes 6.3
                // when zooming out.
                if (ZoomScale <= zoomScales[0] && useLower) {
                    this.ZoomScale = zoomScales[0];
                    return;
                }
                if (this.ZoomScale >= zoomScales[lastIndex] && !useLower)  {
                    this.ZoomScale = zoomScales[lastIndex];
                    return;
                }
                for (int i = 0; i <lastIndex; ++i) {
                    float lower = zoomScales[i];
                    float higher = zoomScales[i + 1];
                    if (higher == this.ZoomScale && useLower) {
                        this.ZoomScale = lower;
                        return;
                    } else if (lower <= this.ZoomScale && this.ZoomScale < higher) {
                        this.ZoomScale = useLower ? lower : higher;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Re-clamps the pan, then applies the fitted percentage.
        /// </summary>
        public void ZoomToAspectFitInView() {
            if (_image != null) {
                this.ShiftImageOrigin(0, 0);
                this.ZoomScale = ZoomScaleAspectFitToView;
            }
        }

        /// <summary>
        /// Sets 100% even when no image is loaded.
        /// </summary>
        public void ZoomToOriginalSize() {
            this.ShiftImageOrigin(0, 0);
            this.ZoomScale = ZOOM_SCALE_100;
        }

        /// <summary>
        /// The part of the image currently visible, in image pixel coordinates. On each axis where
        /// the scaled image overflows the frame, the offset is the negated origin and the length is
        /// the frame size; otherwise the whole axis is used. The result is then scaled by pixels
        /// per point. For example, a 2000x1000 image at 50% in an 800x600 frame has scaled size
        /// 1000x500 and originX -100, which gives (100, 0, 800, 500) × 2 = (200, 0, 1600, 1000).
        /// </summary>
        public CGRect ZoomedRectInImage {
            get {
                nfloat width = this._scaledImageWidth;
                nfloat height = this._scaledImageHeight;
                nfloat imgOriginX = this._scaledImageOriginX;
                nfloat imgOriginY = this._scaledImageOriginY;

                CGRect r = CGRect.Empty;

                if (this.Frame.Width >= width && this.Frame.Height >= height) {

                    // Below the fit scale the whole image is visible. Using the pixel size makes
                    // the ratio 1 and the result exactly (0, 0, width, height), without the
                    // rounding from floor.
                    if (this.ZoomScale < this.ZoomScaleAspectFitToView) {
                        width = _imageWidth;
                        height = _imageHeight;
                        imgOriginX = 0;
                        imgOriginY = 0;
                    }
                    r.X = 0;
                    r.Y = 0;
                    r.Width = width;
                    r.Height = height;

                } else if (this.Frame.Width >= width && this.Frame.Height < height) {
                    r.X = 0;
                    r.Y = -imgOriginY;
                    r.Width = width;
                    r.Height = this.Frame.Height;

                } else if (this.Frame.Width < width && this.Frame.Height >= height) {
                    r.X = -imgOriginX;
                    r.Y = 0;
                    r.Width = this.Frame.Width;
                    r.Height = height;

                } else {
                    r.X = -imgOriginX;
                    r.Y = -imgOriginY;
                    r.Width = this.Frame.Width;
                    r.Height = this.Frame.Height;
                }

                // The ratio is pixels per view point, which is 1/zoom up to the rounding from
                // floor.
                nfloat ratio = _imageWidth / width;
                r.X *= ratio;
                r.Y *= ratio;
                r.Width *= ratio;
                r.Height *= ratio;
                return r;
            }
        }

        /// <summary>
        /// Deltas are in image units and accumulate. The layout then clamps the total.
        /// </summary>
        public void ShiftImageOrigin(nfloat xDelta, nfloat yDelta) {
            this._shiftImageOriginX += xDelta;
            this._shiftImageOriginY += yDelta;
            this.resetViewFrame();
        }

        /// <summary>
        /// Picks the axis to fit, then checks it. In the first commented case, 2160 × (1664/3840) =
        /// 936 does not exceed 936, so the width is kept and the result is 1664/3840 × 100 ≈ 43.3.
        /// In the last case the height is fitted at 300/100 × 100 = 300.
        /// </summary>
        private float ZoomScaleAspectFitToView {
	        get {
	            if (_image == null)
	                return ZOOM_SCALE_100;

	            float newZoomScale = ZOOM_SCALE_100;
	            bool fitWidth = false;
	            bool fitHeight = false;

	            double diffWidth = Math.Abs(_imageWidth - this.Frame.Width);
	            double diffHeight = Math.Abs(_imageHeight - this.Frame.Height);
	            if (_imageWidth > this.Frame.Width) { 
	                if (_imageHeight > this.Frame.Height) { 
	                    (diffWidth > diffHeight ? ref fitWidth : ref fitHeight) = true; // 3840x2160 | 1664,936
	                }
	                else { fitWidth = true; } // 100x10 | 30,300
	            } 
	            else if (_imageHeight > this.Frame.Height) { fitHeight = true; } // 100x1000 | 1000,300
	            else { (diffWidth < diffHeight ? ref fitWidth : ref fitHeight) = true; } // 1x100 | 1000,300

	            // If fitting one axis would make the other overflow the frame, the fit switches to
	            // that other axis, so the whole image stays visible.
	            if (fitWidth && _imageHeight * (this.Frame.Width / _imageWidth) > this.Frame.Height) {
	                fitWidth = false;
	                fitHeight = true;
	            } else if (fitHeight && _imageWidth * (this.Frame.Height / _imageHeight) > this.Frame.Width) {
	                fitWidth = true;
	                fitHeight = false;
	            }

	            if (fitWidth) { newZoomScale = (float)(this.Frame.Width / _imageWidth * ZOOM_SCALE_100); }
	            else if (fitHeight) { newZoomScale = (float)(this.Frame.Height / _imageHeight * ZOOM_SCALE_100); }

	            // Small images would otherwise fit far above the table's range; for example, 10x10
	            // in a 1000x1000 frame would give 10000, which becomes 400.
	            if (newZoomScale > ZOOM_SCALE_MAX) { newZoomScale = ZOOM_SCALE_MAX; }

	            return newZoomScale;
            }
        }

        // MARK: - Mouse events

        public override void UpdateTrackingAreas() {
            // Replaces the old area so tracking follows the current bounds. It only reports enter
            // and exit while the view is first responder.
            if (_tracking != null) {
                RemoveTrackingArea(_tracking);
            }
            _tracking = new NSTrackingArea(Bounds, NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.ActiveWhenFirstResponder, this, null);
            AddTrackingArea(_tracking);
        }

        public override void ScrollWheel(NSEvent theEvent) {
            // Any non-positive vertical delta, including zero, counts as zoom out, so each scroll
            // event moves one step.
            if (theEvent.ScrollingDeltaY > 0) { ZoomIn(); } else { ZoomOut(); }
        }

        /// <summary>
        /// Hit-tests the press against the drawn image, and that result decides whether the
        /// following drag and release are handled. A snapshot is pushed before the tool acts,
        /// except for the clone tool while its SourceOrigin is still empty. The clone tool edits
        /// its own image, which is copied back through the Image setter.
        /// </summary>
        public override void MouseDown(NSEvent theEvent) {
            CGPoint point = theEvent.LocationInWindow;
            if (this.Frame.Contains(point) && SelectedTool != null) {
                point = ConvertPointToView(point, this);
                _allowDrawing = isPointInsideImage(point) && _image != null;
                if (!_allowDrawing) { return; }

                point = convertPointToImage(point);

                if (SelectedTool != CloneTool || CloneTool.SourceOrigin != CGPoint.Empty) {
                    _undoRedoController.Add(createUndoRedoObject());
                    NSNotificationCenter.DefaultCenter.PostNotificationName(PERUndoRedoController.kUpdateUndoRedoBtnStateNotification, null);
                }

                SelectedTool.MouseDown(point);
                if (SelectedTool == CloneTool) { 
                    this.Image = CloneTool.Image;
                }
                this.NeedsDisplay = true;
            }
        }

        public override void MouseDragged(NSEvent theEvent) {
	        // Drags only continue a press that began inside the image. Points outside the image
	        // are clamped to its edge by convertPointToImage.
	        if (!_allowDrawing) { return; }

            CGPoint point = theEvent.LocationInWindow;
            var convertedPoint = CGPoint.Empty;

            if (this.Frame.Contains(point) && SelectedTool != null) {
                convertedPoint = convertPointToImage(ConvertPointToView(point, this));
                SelectedTool.MouseDragged(convertedPoint);

                if (SelectedTool == CloneTool) {
                    this.Image = CloneTool.Image;
                }

                this.NeedsDisplay = true;
            }
            // The cursor updates on every drag, even outside the frame.
            Cursor(theEvent.LocationInWindow).Set();
        }

        public override void MouseUp(NSEvent theEvent) {
            // _allowDrawing is not cleared here; the next MouseDown recomputes it.
            if (!_allowDrawing) { return; }

            CGPoint point = theEvent.LocationInWindow;
            if (this.Frame.Contains(point) && SelectedTool != null) {

                point = convertPointToImage(ConvertPointToView(point, this));
                SelectedTool.MouseUp(point);

                if (SelectedTool == CloneTool) {
                    this.Image = CloneTool.Image;
                }

                this.NeedsDisplay = true;
            }
        }

        /// <summary>
        /// Uses strict comparisons, so the edges are outside. For example, with the origin at (100,
        /// 50) and Frame at the origin, x = 100 gives 0, which is rejected.
        /// </summary>
        private bool isPointInsideImage(CGPoint point) {
            CGPoint normPoint = new CGPoint(point);

	        normPoint.X -= this.Frame.X + _scaledImageOriginX;
            normPoint.Y -= this.Frame.Y + _scaledImageOriginY;

	        return normPoint.X < _scaledImageWidth && normPoint.X > 0 &&
                   normPoint.Y < _scaledImageHeight && normPoint.Y > 0;
        }

        /// <summary>
        /// Clamps into [0, scaled size - 1] and then divides by the zoom. For example, at zoom 0.5
        /// with originX 100, x = 300 gives 200/0.5 = 400; with a 400 pt wide image, x = 600 clamps
        /// from 500 to 399 and gives 798.
        /// </summary>
        private CGPoint convertPointToImage(CGPoint point) {
            CGPoint normPoint = new CGPoint(point);

            normPoint.X -= this.Frame.X + _scaledImageOriginX;
            normPoint.Y -= this.Frame.Y + _scaledImageOriginY;

            if (normPoint.X >= _scaledImageWidth) {
                normPoint.X = _scaledImageWidth - 1;
            } else if (normPoint.X < 0) {
                normPoint.X = 0;
            }

            if (normPoint.Y >= _scaledImageHeight) {
                normPoint.Y = _scaledImageHeight - 1;
            } else if (normPoint.Y < 0) {
                normPoint.Y = 0;
            }

            normPoint.X /= _zoomScale;
            normPoint.Y /= _zoomScale;

            return normPoint;
        }

        /// <summary>
        /// Outside the image, or with no tool selected, the arrow cursor is returned. Inside, the
        /// tool chooses its cursor from the pixel point and the zoom fraction.
        /// </summary>
        public NSCursor Cursor(CGPoint location) {
            if (this.SelectedTool != null) {
                CGPoint tempPoint = ConvertPointToView(location, this);
                if (isPointInsideImage(tempPoint)) {
                    CGPoint normPoint = convertPointToImage(tempPoint);
                    return SelectedTool.Cursor(normPoint, this._zoomScale);
                }
            }
            return NSCursor.ArrowCursor;
        }

        /// <summary>
        /// Captures the current erase mask together with the current image. Returns null when no
        /// tool is selected.
        /// </summary>
        private PERUndoRedoModel createUndoRedoObject() {
            if (SelectedTool != null) {
                return new PERUndoRedoModel(this.SelectAndEraseTool.GrayscaleMaskImage, this._image);
            }
            return null;
        }

        /// <summary>
        /// Hands the current state to the controller along with the undo request. Restoring through
        /// the Image setter refits the zoom when the restored size differs.
        /// </summary>
        private void undoChanges(NSNotification notification) {
            PERUndoRedoModel obj = this._undoRedoController.Undo(createUndoRedoObject());
            if (obj != null) {
                this.Image = obj.Image;
                this.SelectAndEraseTool.GrayscaleMaskImage = obj.MaskImage;
                this.NeedsDisplay = true;
            }
        }

        /// <summary>
        /// Mirrors undoChanges with the controller's redo.
        /// </summary>
        private void redoChanges(NSNotification notification) {
            PERUndoRedoModel obj = this._undoRedoController.Redo(createUndoRedoObject());
            if (obj != null) {
                this.Image = obj.Image;
                this.SelectAndEraseTool.GrayscaleMaskImage = obj.MaskImage;
                this.NeedsDisplay = true;
            }
        }

        /// <summary>
        /// Method form of the IsModified setter, so it notifies only when the value is true.
        /// </summary>
        public void setIsModified(bool value) {
            this.IsModified = value;
        }

        private static PERImageDrawingView singleInstance = null;

        /// <summary>
        /// Setting this to false makes exactly one SetImage skip clearing the undo history, after
        /// which it becomes true again.
        /// </summary>
        internal static bool ShouldClear = true;
    }
}
