/*
 * Builds a selection mask from brush, erase-brush, rectangle, polygon and curve tools, working in
 * a bitmap whose longer side is capped at 1024 pixels. Mouse handlers turn view points into bitmap
 * coordinates and store each tool's geometry; when a shape is finished, GetImage bakes it into
 * _selectingImage, and mouse-up records an undo entry and posts a button-state notification.
 * GetImage always composites the baked image with the in-progress geometry, and DrawRect stretches
 * that result over Bounds, except for the first redraw after BackToImage, which shows the restored
 * image as it is. ImageSize must be set before mouse input, since it sizes the bitmap and its
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;
using PhotoEraser.Mac;
using AppKit;

namespace PhotoEraser.Mac
{
    [Register("SelectEraseMaskView")]
    public class SelectEraseMaskView : NSView
    {
        /// <summary>
        /// Factor from image pixels to working-bitmap pixels; it stays 1 unless the image's longer
        /// side exceeds MAX_SIZE.
        /// </summary>
        public float ContextScale { get; set; } = 1.0f;

        private const float MAX_SIZE = 1024f;
        /// <summary>
        /// Spline samples per gap between curve control points; used both when fitting the curve
        /// and when mapping a sample index back to an insertion position.
        /// </summary>
        private const int CUBIC_SPLINE_SEGMENTS_OFFSET = 5;

        private byte[] _maskContextBitmapData;
        /// <summary>
        /// Selection baked so far; GetImage draws it first and draws the current tool's unfinished
        /// geometry on top.
        /// </summary>
        private CGImage _selectingImage;
        private CGPath _selectionBrushDrawingPath;
        private CGPath _eraseBrushDrawingPath;
        private CGPath _selectionPolygonDrawingPath;
        private CGPath _selectionCurveDrawingPath;
        /// <summary>
        /// The two rectangle corners are the press and drag points, not necessarily top-left and
        /// bottom-right; GetImage normalises them.
        /// </summary>
        private CGPoint _selectionRectTopLeftPoint;
        private CGPoint _selectionRectBottomRightPoint;
        /// <summary>
        /// Grayscale mask that FillPath paints into, using the colours chosen by SetEraseMode;
        /// ResetContexts recreates it.
        /// </summary>
        private CGBitmapContext _maskcontext;
        /// <summary>
        /// The most recent composite, stored as the "before" image of the next undo entry.
        /// </summary>
        private CGImage _lastImage;

        /// <summary>
        /// Control points in working-bitmap coordinates, drawn as small handles.
        /// </summary>
        private List<CGPoint> _points;
        /// <summary>
        /// Points sampled from the fitted spline; they form the drawn curve and are hit-tested when
        /// a point is inserted.
        /// </summary>
        private List<CGPoint> _intermediatePoints;
        private int _contextWidth;
        private int _contextHeight;
        private CGPoint _selectionPolygonDrawingPathFirstPoint;
        /// <summary>
        /// One-shot flag that makes the next DrawRect show _undoRedoImage instead of a fresh
        /// composite.
        /// </summary>
        private bool _isUndoRedoClicked;
        private CGImage _undoRedoImage;

        private CGSize _imageSize;
        private CGColor FILL_COLOR = NSColor.White.CGColor;
        private CGColor ERASE_COLOR = NSColor.Black.CGColor;
        private CGColor LINE_POINT_FILL_COLOR = NSColor.FromRgba(1, 1, 1, 0.9f).CGColor;
        private CGColor LINE_POINT_STROKE_COLOR = NSColor.FromRgba(0.1f, 0.1f, 0.1f, 0.9f).CGColor;

        private CGColor DISPLAY_MASK_COLOR = NSColor.FromRgba(1, 0, 0, 0.3).CGColor;
        private CGColor DISPLAY_MASK_STROKE_COLOR = NSColor.FromRgba(1, 1, 1, 0.9).CGColor;

        public SelectEraseMaskView(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        [Export("initWithCoder:")]
        public SelectEraseMaskView(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        [Export("initWithFrame:")]
        public SelectEraseMaskView(CGRect frameRect) : base(frameRect)
        {
            Initialize();
        }

        public SelectEraseMaskView()
        {
            Initialize();
        }

        void Initialize()
        {
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            CGImage image;
            // The flag is reset at once, so only one repaint shows the restored image directly;
            // later repaints composite again.
            if (_isUndoRedoClicked)
            {
                image = _undoRedoImage;
                _isUndoRedoClicked = false;
            }
            else
            {
                image = GetImage();
            }
            if (image != null)
            {
                // The image is in working-bitmap size, so drawing it into Bounds stretches it to
                // the view.
                var context = NSGraphicsContext.CurrentContext.GraphicsPort.AsBitmapContext();
                context.DrawImage(Bounds, image);
            }
        }

        public CGSize ImageSize
        {
            get
            {
                return _imageSize;
            }
            set
            {
                // Changing the size recomputes the scale and replaces the mask context, so
                // anything already painted into the mask is lost.
                _imageSize = value;

                // context scale
                ResetContextScale();

                // reset context
                ResetContexts();
            }
        }

        public CGImage LastImage
        {
            get
            {
                return _lastImage;
            }
            set
            {
                // The same image also becomes the base that GetImage composites onto.
                _lastImage = value;
                _selectingImage = value;
            }
        }

        private SelectEraseInternalViewController.SelectEraseTool _selectedTool;
        public SelectEraseInternalViewController.SelectEraseTool SelectedTool
        {
            get
            {
                return _selectedTool;
            }
            // Each tool keeps its own in-progress geometry; switching tools discards that state so
            // no half-finished shape from an earlier use is drawn. Brush strokes live only in their
            // paths, so leaving a brush tool first flattens them into the base image.
            set
            {
                if (_selectedTool == SelectEraseInternalViewController.SelectEraseTool.BrushSelect || _selectedTool == SelectEraseInternalViewController.SelectEraseTool.BrushErase)
                {
                    _selectingImage = GetImage();
                }
                // Both brush paths are dropped on every switch, so flattened strokes are not drawn
                // a second time on top of the baked image.
                UpdateSelectionImage();
                switch (value)
                {
                    case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                        _selectionRectTopLeftPoint = CGPoint.Empty;
                        _selectionRectBottomRightPoint = CGPoint.Empty;
                        break;
                    case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                        _points = new List<CGPoint>();
                        _intermediatePoints = null;
                        _selectionPolygonDrawingPath = null;
                        break;
                    case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                        _points = new List<CGPoint>();
                        _intermediatePoints = null;
                        _selectionCurveDrawingPath = null;
                        break;
                    case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                        _selectionBrushDrawingPath = null;
                        _eraseBrushDrawingPath = null;
                        break;
                    case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                        _selectionBrushDrawingPath = null;
                        _eraseBrushDrawingPath = null;
                        break;
                }
                _selectedTool = value;
            }
        }

        private int _brushSize = 30;
        public int BrushSize
        {
            get
            {
                return _brushSize;
            }
            // Current strokes are baked first because GetImage redraws whole brush paths at the
            // current width; without this, strokes already drawn would change width.
            set
            {
                if (SelectedTool != SelectEraseInternalViewController.SelectEraseTool.None)
                {
                    _selectingImage = GetImage();
                }
                _brushSize = value;
                UpdateSelectionImage();
            }
        }

        /// <summary>
        /// Example: a 4000x3000 image has a longer side of 4000, which is above 1024, giving a
        /// scale of 1024/4000 = 0.256; an 800x600 image keeps scale 1.
        /// </summary>
        void ResetContextScale()
        {
            ContextScale = 1f;
            var size = Math.Max(ImageSize.Width, ImageSize.Height);
            if (size > MAX_SIZE)
            {
                ContextScale = MAX_SIZE / ((float)size);
            }
        }

        void ResetContexts()
        {
            // With scale 0.256, a 4000x3000 image gives a 1024x768 context; the cast truncates any
            // fraction.
            _contextWidth = (int)(ImageSize.Width * ContextScale);
            _contextHeight = (int)(ImageSize.Height * ContextScale);
            _maskcontext = CGBitmapContextExtensions.CreateGrayscaleBitmapContext(_contextWidth, _contextHeight, out _maskContextBitmapData);
            _maskcontext.ClearRect(CGRect.FromLTRB(0, 0, _contextWidth, _contextHeight));
            // Round caps and joins give the strokes and fills later added to the mask rounded ends
            // and corners.
            _maskcontext.SetLineCap(CGLineCap.Round);
            _maskcontext.SetLineJoin(CGLineJoin.Round);
        }

        /// <summary>
        /// Only discards the brush paths; callers that need the strokes kept capture GetImage into
        /// _selectingImage before calling this.
        /// </summary>
        void UpdateSelectionImage()
        {
            _selectionBrushDrawingPath = null;
            _eraseBrushDrawingPath = null;
        }

        public CGImage GetImage(bool resultingMask = false)
        {
            // A true argument renders at full image size with brush widths unscaled; otherwise it
            // renders at working size, clamped to at least 1x1 so a zero ImageSize still yields a
            // context.
            CGSize vSize = resultingMask ? ImageSize : new CGSize(Math.Max(1, _contextWidth), Math.Max(1, _contextHeight));

            var context = CGBitmapContextExtensions.CreateRgbaBitmapContext((int)vSize.Width, (int)vSize.Height);
            float vImageCtxScale = resultingMask ? 1 : ContextScale;

            context.SetFillColor(DISPLAY_MASK_COLOR);
            context.SetLineCap(CGLineCap.Round);
            context.SetLineJoin(CGLineJoin.Round);

            // This blend mode stays in force for everything drawn below, except where the erase
            // case replaces it.
            context.SetBlendMode(CGBlendMode.DestinationAtop);
            context.SetStrokeColor(DISPLAY_MASK_STROKE_COLOR);

            if (_selectingImage != null)
            {
                // The base is stretched over the whole context, so it lines up at either output
                // size.
                context.DrawImage(new CGRect(CGPoint.Empty, vSize), _selectingImage);
            }

            switch (SelectedTool)
            {
                case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                        // Min and Abs make a drag in any direction give a positive rectangle:
                        // corners (50,40) and (10,90) give origin (10,40) and size 40x50.
                        var rect = new CGRect(Math.Min(_selectionRectTopLeftPoint.X, _selectionRectBottomRightPoint.X), Math.Min(_selectionRectTopLeftPoint.Y, _selectionRectBottomRightPoint.Y), Math.Abs(_selectionRectTopLeftPoint.X - _selectionRectBottomRightPoint.X), Math.Abs(_selectionRectTopLeftPoint.Y - _selectionRectBottomRightPoint.Y));
                        context.SetLineWidth(1);
                        context.SetLineDash(0f, new nfloat[] {
                            4f,
                            2f
                        });
                        context.FillRect(rect);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                        if (_selectionPolygonDrawingPath != null)
                        {
                            context.AddPath(_selectionPolygonDrawingPath);
                            context.SetLineWidth(3);
                            context.SetLineDash(0f, new nfloat[] {
                                4f,
                                2f
                            });

                            // Merging is set when a shape is finished: the path is filled, the
                            // result is snapshotted as the new base, and polygon state is reset,
                            // so calling GetImage here changes the view's state.
                            if (Mode == SelectionMode.Merging)
                            {
                                context.DrawPath(CGPathDrawingMode.Fill);
                                _selectingImage = context.AsBitmapContext().ToImage();
                                _points = new List<CGPoint>();
                                _intermediatePoints = null;
                                _selectionPolygonDrawingPath = null;

                            }
                            else
                            {
                                context.DrawPath(CGPathDrawingMode.Stroke);
                            }
                            // Each stored point gets a 4x4 circle centred on it as a handle.
                            var path = new CGPath();
                            _points?.ForEach(p =>
                                {
                                    path.AddEllipseInRect(new CGRect(p.X - 2, p.Y - 2, 4, 4));
                                });
                            context.SetFillColor(LINE_POINT_FILL_COLOR);
                            context.SetStrokeColor(LINE_POINT_STROKE_COLOR);
                            // A dash of 1 on and 0 off draws the handle outlines as solid lines.
                            context.SetLineDash(0f, new nfloat[] {
                                1f,
                                0f
                            });
                            context.AddPath(path);
                            context.DrawPath(CGPathDrawingMode.FillStroke);
                        }
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                        if (_selectionCurveDrawingPath != null)
                        {

                            context.AddPath(_selectionCurveDrawingPath);
                            context.SetLineWidth(1);
                            context.SetLineDash(0f, new nfloat[] {
                                4f,
                                2f
                            });
                            // Same bake-and-reset as the polygon case; in the non-merging branch
                            // the curve is outlined and its control-point handles are shown only
                            // while it is being edited.
                            if (Mode == SelectionMode.Merging)
                            {
                                context.DrawPath(CGPathDrawingMode.Fill);
                                _selectingImage = context.AsBitmapContext().ToImage();
                                _points = new List<CGPoint>();
                                _intermediatePoints = null;
                                _selectionCurveDrawingPath = null;
                            }
                            else
                            {
                                context.DrawPath(CGPathDrawingMode.Stroke);

                                var path = new CGPath();
                                _points.ForEach(p =>
                                    {
                                        path.AddEllipseInRect(new CGRect(p.X - 2, p.Y - 2, 4, 4));
                                    });
                                context.SetFillColor(LINE_POINT_FILL_COLOR);
                                context.SetStrokeColor(LINE_POINT_STROKE_COLOR);
                                context.SetLineDash(0f, new nfloat[] {
                                    1f,
                                    0f
                                });
                                context.AddPath(path);
                                context.DrawPath(CGPathDrawingMode.FillStroke);
                            }
                        }
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                        if (_selectionBrushDrawingPath != null)
                        {
                            context.SetStrokeColor(DISPLAY_MASK_COLOR);
                            // Example: brush size 30 at scale 0.256 draws a 7.68-pixel stroke in
                            // the working bitmap, so it covers the same area of the image.
                            context.SetLineWidth(BrushSize * vImageCtxScale);
                            context.AddPath(_selectionBrushDrawingPath);
                            context.DrawPath(CGPathDrawingMode.Stroke);
                        }
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                        if (_eraseBrushDrawingPath != null)
                        {
                            context.SetStrokeColor(NSColor.White.CGColor);
                            context.SetLineWidth(BrushSize * vImageCtxScale);
                            // Clear sets every pixel under the stroke to transparent, which
                            // removes mask already baked there; the stroke colour has no effect in
                            // this mode.
                            context.SetBlendMode(CGBlendMode.Clear);
                            context.AddPath(_eraseBrushDrawingPath);
                            context.DrawPath(CGPathDrawingMode.Stroke);
                        }
                    break;
            }

            var contextImage = context.AsBitmapContext().ToImage();
            context.Dispose();
            return contextImage;
        }

        enum SelectionMode
        {
            Selection,
            Merging
        }

        /// <summary>
        /// Selection while a shape is being edited; Merging once it is finished, which makes the
        /// next GetImage bake the shape.
        /// </summary>
        SelectionMode Mode
        {
            get;
            set;
        }

        public void MouseDownCatched(CGPoint point)
        {
            // Maps view coordinates to bitmap coordinates: a 1024-wide context in a 512-wide view
            // doubles x, and the int cast truncates.
            int x = (int)(_contextWidth / Bounds.Width * point.X);
            int y = (int)(_contextHeight / Bounds.Height * point.Y);

            switch (SelectedTool)
            {
                case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                    if (_selectionBrushDrawingPath == null)
                    {
                        _selectionBrushDrawingPath = new CGPath();
                    }
                    // Each press starts a new subpath on the existing path, so strokes build up
                    // until the tool or brush size changes.
                    _selectionBrushDrawingPath.MoveToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                        if (_eraseBrushDrawingPath == null)
                        {
                            _eraseBrushDrawingPath = new CGPath();
                        }
                        _eraseBrushDrawingPath.MoveToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                    _selectionRectTopLeftPoint = new CGPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                        // Only the first press creates the polygon and records its start point;
                        // later presses leave the path as it is.
                        if (_selectionPolygonDrawingPath == null)
                        {
                            _selectionPolygonDrawingPath = new CGPath();
                            _selectionPolygonDrawingPathFirstPoint = new CGPoint(x, y);
                            _selectionPolygonDrawingPath.MoveToPoint(x, y);
                        }
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                        if (_selectionCurveDrawingPath == null)
                        {
                            _selectionCurveDrawingPath = new CGPath();
                            _selectionCurveDrawingPath.MoveToPoint(x, y);
                        }
                    break;
            }

            // Every press, whatever the tool, also starts a subpath in the selection brush path.
            MoveToPoint(x, y);

            // Back to Selection, so the unfinished shape is drawn outlined and not merged.
            Mode = SelectionMode.Selection;
        }

        public void MouseUpCatched(CGPoint point)
        {
            int x = (int)(_contextWidth / Bounds.Width * point.X);
            int y = (int)(_contextHeight / Bounds.Height * point.Y);

            switch (SelectedTool)
            {
                case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                        _selectionBrushDrawingPath?.AddLineToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                        _eraseBrushDrawingPath?.AddLineToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                    _selectionRectBottomRightPoint = new CGPoint(x, y);
                    // Merging makes the GetImage call below fill the rectangle into the new base
                    // image.
                    Mode = SelectionMode.Merging;
                    if (SelectedTool != SelectEraseInternalViewController.SelectEraseTool.None)
                    {
                        _selectingImage = GetImage();
                    }
                    UpdateSelectionImage();
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                        // Closes the polygon back to its first point before it is merged.
                        _selectionPolygonDrawingPath.AddLineToPoint(_selectionPolygonDrawingPathFirstPoint);
                        Mode = SelectionMode.Merging;
                        if (SelectedTool != SelectEraseInternalViewController.SelectEraseTool.None)
                        {
                            _selectingImage = GetImage();
                        }
                        UpdateSelectionImage();
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                    var p = new CGPoint(x, y);
                    // Hit radius scales with the bitmap: 10 pixels at scale 1, 2.56 at scale
                    // 0.256.
                    float pointSize = 10 * ContextScale;
                    var pointIndex = (_points.Any()) ? _points.FindIndex(_p => _p.Distance(p) < pointSize) : -1;
                    // Releasing on the first point (index 0) closes the curve by switching to
                    // Merging; otherwise a hit on another point removes it, a hit near the curve
                    // inserts a point, and anything else appends one.
                    if (!_points.Any() || pointIndex != 0)
                    {
                        if (pointIndex > -1)
                        {
                            _points.RemoveAt(pointIndex);
                        }
                        else
                        {
                            int pIndex = FindIntermediatePointIndex(_intermediatePoints, p);
                            if (pIndex > -1)
                            {
                                // Sample i lies in gap i / 5 between control points, so the new
                                // point goes after that control point; sample 12 gives 12 / 5 = 2,
                                // and the point is inserted at index 3.
                                _points.Insert(pIndex / CUBIC_SPLINE_SEGMENTS_OFFSET + 1, p);
                            }
                            else
                            {
                                _points.Add(p);
                            }
                        }

                        // At least two points are needed to fit a spline.
                        if (_points.Count > 1)
                        {
                            // The spline is fitted through x and y separately and sampled 5 x
                            // (Count - 1) times, so 4 points give 15 samples; the path is rebuilt
                            // as a polyline through those samples.
                            CubicSpline.FitParametric(_points.Select(p_ => (float)p_.X).ToArray(), _points.Select(p_ => (float)p_.Y).ToArray(), CUBIC_SPLINE_SEGMENTS_OFFSET * (_points.Count - 1), out var xx, out var yy);
                            _intermediatePoints = xx.Zip(yy, (x_, y_) => new CGPoint(x_, y_)).ToList();

                            _selectionCurveDrawingPath = new CGPath();
                            _selectionCurveDrawingPath.AddLines(_intermediatePoints.ToArray());
                        }
                    }
                    else
                    {
                        Mode = SelectionMode.Merging;
                    }
                    break;
            }

            // For a finished shape this call also bakes it, because Mode is Merging.
            var image = GetImage();

            // undo action
            PERUndoRedoController.sharedObject().Add(new PERUndoRedoModel(PEREditorScreenController.EditorTool.SelectErase, _lastImage, image));

            // Becomes the "before" image of the next undo entry.
            _lastImage = image;

            if (SelectedTool != SelectEraseInternalViewController.SelectEraseTool.BrushErase)
            {
                // Posts a state of 1 after every tool except the erase brush.
                NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(1));
            }

            ReDraw();
        }

        int FindIntermediatePointIndex(List<CGPoint> points, CGPoint p)
        {
            if (points != null && points.Count > 0)
            {
                for (int i = 0, j = 1; i < points.Count - 1; i++, j++)
                {
                    var p1 = points[i];
                    var p2 = points[j];
                    // Compares p.Y with the height at p.X of the line through p1 and p2: with p1
                    // (0,0), p2 (10,10) and p (4,6), the line gives 4, the difference 2 is under
                    // 10 at scale 1, and 0 is returned.
                    if (Math.Abs(((p.X - p1.X) * (p2.Y - p1.Y) / (p2.X - p1.X) + p1.Y) - p.Y) < 10 * ContextScale)
                    {
                        return i;
                    }
                }
            }
            // Null, empty or single-point lists, and points near no pair, give -1.
            return -1;
        }

        public void MouseDragCatched(CGPoint point)
        {
            // Drag conversion also adds the Bounds origin, which press and release do not.
            int x = (int)(_contextWidth / Bounds.Width * point.X + Bounds.Left);
            int y = (int)(_contextHeight / Bounds.Height * point.Y + Bounds.Top);

            switch (SelectedTool)
            {
                case SelectEraseInternalViewController.SelectEraseTool.BrushSelect:
                        _selectionBrushDrawingPath?.AddLineToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.BrushErase:
                        _eraseBrushDrawingPath?.AddLineToPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.RectangleSelect:
                    // Dragging moves the second corner, so the rectangle redraws live.
                    _selectionRectBottomRightPoint = new CGPoint(x, y);
                    break;
                case SelectEraseInternalViewController.SelectEraseTool.PolygonSelect:
                        _selectionPolygonDrawingPath.AddLineToPoint(x, y);
                    break;
                // Curve points are only added on release, so dragging changes nothing.
                case SelectEraseInternalViewController.SelectEraseTool.CurveSelect:
                    break;
            }

            ReDraw();
        }

        void ReDraw()
        {
            NeedsDisplay = true;
        }

        public void Clear()
        {
            // The base image is dropped after the tool change, because leaving a brush tool bakes
            // its strokes into it; clearing it first would leave those strokes on screen.
            _lastImage = null;
            _maskcontext?.ClearRect(CGRect.FromLTRB(0, 0, (int)ImageSize.Width, (int)ImageSize.Height));
            SelectedTool = SelectEraseInternalViewController.SelectEraseTool.None;
            _selectingImage = null;
            NeedsDisplay = true;
        }

        /// <summary>
        /// Sets the colour FillPath uses: black with erase mode on, white with it off. The mask
        /// context exists only after ImageSize has been set.
        /// </summary>
        public void SetEraseMode(bool eraseMode)
        {
            if (eraseMode)
            {
                _maskcontext.SetFillColor(ERASE_COLOR);
                _maskcontext.SetStrokeColor(ERASE_COLOR);
            }
            else
            {
                _maskcontext.SetFillColor(FILL_COLOR);
                _maskcontext.SetStrokeColor(FILL_COLOR);
            }
        }

        /// <summary>
        /// Creates the selection brush path on demand, then starts a new subpath at the given
        /// point.
        /// </summary>
        public void MoveToPoint(int x, int y)
        {
            if (_selectionBrushDrawingPath == null)
            {
                _selectionBrushDrawingPath = new CGPath();
            }
            _selectionBrushDrawingPath.MoveToPoint(x, y);
        }

        /// <summary>
        /// Closes the current selection brush path, fills it into the grayscale mask with the
        /// current fill colour, and discards it; with no path it does nothing.
        /// </summary>
        public void FillPath()
        {
            if (_selectionBrushDrawingPath != null)
            {
                _selectionBrushDrawingPath.CloseSubpath();
                _maskcontext.AddPath(_selectionBrushDrawingPath);
                _maskcontext.FillPath();
                _selectionBrushDrawingPath = null;
            }
        }

        /// <summary>
        /// Restores an undo or redo snapshot: the image becomes the base and the last image, brush,
        /// curve and rectangle geometry is discarded, and the next repaint shows the image
        /// directly.
        /// </summary>
        internal void BackToImage(CoreGraphics.CGImage image)
        {
            _isUndoRedoClicked = true;
            _undoRedoImage = image;

            _lastImage = image;
            _selectingImage = image;
            _selectionBrushDrawingPath = null;
            _selectionCurveDrawingPath = null;
            _eraseBrushDrawingPath = null;
            _selectionRectTopLeftPoint = CGPoint.Empty;
            _selectionRectBottomRightPoint = CGPoint.Empty;

            if (image == null)
            {
                // A state of 0 is posted when there is no image to restore, and 1 otherwise.
                NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(0));
            }
            else
            {
                NSNotificationCenter.DefaultCenter.PostNotificationName(PERSelectEraseSubpanelViewController.kButtonChangeStateNotification, new NSNumber(1));
            }

            // With nothing left to undo, the base is cleared, so later composites start empty even
            // though the next repaint still shows the restored image.
            if (!PERUndoRedoController.sharedObject().CanUndo())
            {
                _lastImage = null;
                _selectingImage = null;
            }

            if (!PERUndoRedoController.sharedObject().CanRedo() && _lastImage == null)
            {
                // With no undo or redo history left, the current composite is recorded as the last
                // image, so the next undo entry has a "before" image.
                _lastImage = GetImage();
            }

            ReDraw();
        }
    }
}
