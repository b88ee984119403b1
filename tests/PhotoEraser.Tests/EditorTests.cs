/*
 * Drives the running program's editor the way a user would: each test opens a 64 by 48 picture
 * with a dark square at columns 30 to 35 and rows 20 to 25, then presses buttons and drags across
 * overlays and checks the resulting pixels, the Undo and Redo buttons and the modified flag.
 * Controls are reached by outlet or field name through App.Get, and presses go through
 * PerformClick or the mouse methods, so the same handlers run as for real input. The window and
 * editor are shared by every test, so the constructor records the brush and clone settings, and
 * Dispose restores them, goes back home and checks that nothing is left unsaved.
 */
using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;
using PhotoEraser.Mac;
using Xunit;

namespace PhotoEraser.Tests
{
    // Editor jobs driven from the home screen's Open tab, as a user reaches them.
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own folder, which
        /// Dispose deletes along with everything written into it.
        /// </summary>
        readonly string folder = App.NewFolder();
        readonly string picture;
        readonly PEREditorScreenController editor;
        /// <summary>
        /// Saved before the test changes them, because the panels keep these values past the test,
        /// and the select brush size is also stored in settings.
        /// </summary>
        readonly int brushSize, cloneBrushSize, cloneFeather;

        public EditorTests()
        {
            picture = App.Picture(folder);
            editor = App.Get<PEREditorScreenController>(App.Window, "_editorViewController");
            // Reads the stepper rather than the slider, because the stepper is the control that
            // holds the brush size in the Select & Erase panel.
            brushSize = App.Get<PERStepper>(SelectPanel, "StepperBrushSize").Value;
            cloneBrushSize = ClonePanel.BrushSize;
            cloneFeather = ClonePanel.Feather;
        }

        // Back to the home screen without unsaved work, as every test must leave the program.
        public void Dispose()
        {
            // Restoring through the sliders goes through the same handlers as a user's slide, so
            // the saved settings are put back as well.
            BrushSize(brushSize);
            CloneSlider("SliderBrushSize", cloneBrushSize);
            CloneSlider("SliderFeather", cloneFeather);
            // A test that ends in the clone or crop panel leaves selectEraseView hidden; pressing
            // the Select subpanel button makes the next test start in Select & Erase.
            if (App.Get<NSView>(editor, "selectEraseView").Hidden)
                App.Get<NSButton>(editor, "subpanelSelect").PerformClick(null);
            // The queued answer 1001 is meant for the unsaved-changes alert; the assertions below
            // check that it lets the program leave the picture with nothing modified.
            if (PERImageDrawingView.sharedObject().IsModified)
                NSAlert.QueueAnswer(1001);
            // Leaving goes through the main menu pop-up as a user would: the home item is selected
            // first, and the click then raises the pop-up's Activated and sends its action.
            var menu = App.Get<NSPopUpButton>(App.Window, "mainMenuPopupBtn");
            menu.SelectItem(App.Get<NSMenuItem>(App.Window, "homeMenuItem"));
            menu.PerformClick(null);
            App.Idle();
            Assert.False(App.Get<NSView>(App.Window, "_homeScreenContentView").Hidden);
            Assert.False(PERImageDrawingView.sharedObject().IsModified);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// These properties look their control up by name on every use, so they always reach the
        /// object the editor holds at that moment.
        /// </summary>
        ImageDrawingView DrawingView => App.Get<ImageDrawingView>(editor, "imageDrawingView");

        PERSelectEraseSubpanelViewController SelectPanel => App.Get<PERSelectEraseSubpanelViewController>(editor, "_selectEraseSubpanelController");
        NSButton EraseButton => App.Get<NSButton>(SelectPanel, "ButtonErase");
        NSButton UndoButton => App.Get<NSButton>(editor, "imageUndoActionBtn");
        NSButton RedoButton => App.Get<NSButton>(editor, "imageRedoActionBtn");
        CursorView SelectCursor => App.Get<CursorView>(App.Get<SelectEraseInternalViewController>(App.Get<SelectEraseView>(editor, "selectEraseView"), "_internalSelectEraseController"), "cursorView");

        /// <summary>
        /// Clicks the plain button inside the PERSwitchButton, which is what a user's press
        /// reaches; the panel's Switched handler then sets SelectedTool.
        /// </summary>
        void Tool(string outlet) =>
            App.Get<NSButton>(App.Get<PERSwitchButtonInternalController>(App.Get<PERSwitchButton>(SelectPanel, outlet), "_internalButtonController"), "button").PerformClick(null);

        // Presses at the first point, drags through the others and lets go at the last; points in image
        // pixels from the top left, handed to the view in window coordinates as AppKit does.
        void Drag(NSView view, params (double x, double y)[] points)
        {
            // Converts an image pixel to view points and flips y, because the view's y runs up.
            // Example at zoom 4 with height 48: pixel (33, 23) becomes (132, 100) in the view,
            // then window coordinates through a null target view.
            NSEvent At(NSEventType type, (double x, double y) p) => NSEvent.MouseEvent(type,
                view.ConvertPointToView(new CGPoint(p.x * DrawingView.Zoom, (DrawingView.ImageSize.Height - p.y) * DrawingView.Zoom), null),
                0, 0, 0, null, 0, 1, 1);
            // A single point gives a press and a release at the same place with no drag between,
            // which is how the curve tool and the clone stamp are clicked below.
            view.MouseDown(At(NSEventType.LeftMouseDown, points[0]));
            for (int i = 1; i < points.Length; i++)
                view.MouseDragged(At(NSEventType.LeftMouseDragged, points[i]));
            view.MouseUp(At(NSEventType.LeftMouseUp, points[^1]));
            // Every gesture ends in App.Idle, so the checks that follow run only after the program
            // has dealt with it.
            App.Idle();
        }

        PERCloneSubpanelViewController ClonePanel => App.Get<PERCloneSubpanelViewController>(editor, "_cloneSubpanelController");
        CursorView CloneCursor => App.Get<CursorView>(App.Get<CloneInternalViewController>(App.Get<CloneView>(editor, "cloneView"), "_internalCloneController"), "cursorView");

        void StartCloning() => App.Get<NSButton>(editor, "subpanelClonning").PerformClick(null);

        /// <summary>
        /// Setting IntValue alone raises nothing; PerformClick raises Activated as a user's slide
        /// would, so the panel's handlers apply the value.
        /// </summary>
        void CloneSlider(string outlet, int value)
        {
            var slider = App.Get<NSSlider>(ClonePanel, outlet);
            slider.IntValue = value;
            slider.PerformClick(null);
        }

        void StepperArrow(string outlet) =>
            App.Get<NSButton>(App.Get<PERStepperInternalController>(App.Get<PERStepper>(editor, "imageZoomStepper"), "_internalStepperController"), outlet).PerformClick(null);

        /// <summary>
        /// The view's frame must be the 64 by 48 picture times the zoom, to three decimal places:
        /// at 3.8 that is 243.2 by 182.4. Both overlays must share the zoom and their cursor views
        /// must cover the drawing view exactly.
        /// </summary>
        void AssertZoom(float zoom)
        {
            Assert.Equal(zoom, DrawingView.Zoom, 3);
            Assert.Equal(64 * zoom, (double)DrawingView.Frame.Width, 3);
            Assert.Equal(48 * zoom, (double)DrawingView.Frame.Height, 3);
            Assert.Equal(zoom, App.Get<SelectEraseInternalViewController>(App.Get<SelectEraseView>(editor, "selectEraseView"), "_internalSelectEraseController").Zoom, 3);
            Assert.Equal(zoom, App.Get<CloneInternalViewController>(App.Get<CloneView>(editor, "cloneView"), "_internalCloneController").Zoom, 3);
            Assert.Equal(DrawingView.Bounds, SelectCursor.Frame);
            Assert.Equal(DrawingView.Bounds, CloneCursor.Frame);
        }

        // The panel's slider moves its stepper, which carries the brush size to the overlay.
        void BrushSize(int size)
        {
            // Same path as a user's slide: the slider's Activated handler moves the stepper, whose
            // ValueChanged handler saves the size and raises BrushSizeChanged.
            var slider = App.Get<NSSlider>(SelectPanel, "SliderBrushSize");
            slider.IntValue = size;
            slider.PerformClick(null);
        }

        SolneVo.Imaging.Utils.Bgra8[,] Pixels()
        {
            // Reads the image the view shows now, so each call sees the latest edit; the tests
            // index the result as [x, y].
            var image = DrawingView.Image.CGImage;
            return image.ToBGRA8((int)image.Width, (int)image.Height);
        }

        [Fact]
        public void ACancelledOpenPanelStaysOnTheHomeScreen()
        {
            var recent = PERRecentFileBrowserController.sharedObject().RecentFilePathsArray.Count;

            // A null path stands for an open panel the user cancels: the home screen must stay up
            // and no recent file may be added.
            App.Open(null);

            Assert.False(App.Get<NSView>(App.Window, "_homeScreenContentView").Hidden);
            Assert.Equal(recent, PERRecentFileBrowserController.sharedObject().RecentFilePathsArray.Count);
        }

        // Each mark covers the square (rows 20-25 from the top) from above only, so a mark turned upside down
        // would miss its top row and change rows below 30.
        [Theory]
        [InlineData("ButtonRectangleSelect")]
        [InlineData("ButtonBrushSelect")]
        [InlineData("ButtonPolygonSelect")]
        [InlineData("ButtonCurveSelect")]
        public void EachMarkingToolErasesTheDarkSquareAndNothingOutsideTheMark(string tool)
        {
            App.Open(picture);
            var before = Pixels();
            Tool(tool);
            // The drag from (28, 10) to (38, 27) spans columns 28 to 38 and rows 10 to 27,
            // enclosing the square with a margin; the middle point only shows that intermediate
            // drags do not change the rectangle.
            if (tool == "ButtonRectangleSelect")
                Drag(SelectCursor, (28, 10), (33, 20), (38, 27));
            else if (tool == "ButtonBrushSelect")
            {
                // The brush marks the square's upper rows and the rectangle chosen after it the lower ones:
                // the brush's mark outlives the change of tool.
                BrushSize(7);
                // At size 7 the stroke down column 33 covers about columns 29.5 to 36.5 and rows
                // 8.5 to 23.5, so it takes in the square's upper rows but not the lowest ones.
                Drag(SelectCursor, (33, 12), (33, 16), (33, 20));
                Tool("ButtonRectangleSelect");
                Drag(SelectCursor, (28, 23), (38, 27));
            }
            else if (tool == "ButtonPolygonSelect")
                Drag(SelectCursor, (27, 8), (39, 8), (39, 27), (27, 27));
            else
                foreach (var p in new[] { (26.0, 8.0), (40.0, 8.0), (40.0, 27.0), (26.0, 27.0), (26.0, 8.0) })
                    Drag(SelectCursor, p);
            // Erase is enabled only because the mask view posted the selection notification after
            // marking.
            Assert.True(EraseButton.Enabled);

            EraseButton.PerformClick(null);

            var after = Pixels();
            // Pixels inside the square must become light; pixels outside columns 22 to 44 or below
            // row 30 must be untouched, while the band between is left unchecked so the fill may
            // spread into it.
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 48; y++)
                    if (x >= 30 && x < 36 && y >= 20 && y < 26)
                        Assert.True(after[x, y].R > 60, $"({x},{y}) still dark");
                    else if (x < 22 || x > 44 || y > 30)
                        Assert.Equal(before[x, y], after[x, y]);
            Assert.True(UndoButton.Enabled);
            Assert.True(PERImageDrawingView.sharedObject().IsModified);
        }

        // The brush marks at the size the panel shows, set by its slider and then its stepper's arrow.
        [Fact]
        public void TheBrushMarksAtTheSizeThePanelShows()
        {
            App.Open(picture);
            var before = Pixels();
            BrushSize(8);
            var stepper = App.Get<PERStepper>(SelectPanel, "StepperBrushSize");
            App.Get<NSButton>(App.Get<PERStepperInternalController>(stepper, "_internalStepperController"), "stepperArrowUp").PerformClick(null);
            var size = stepper.Value;
            // The slider put 8 in the stepper, and its up arrow adds one, so the brush is 9.
            Assert.Equal(9, size);
            Tool("ButtonBrushSelect");
            Drag(SelectCursor, (33, 6), (33, 23), (33, 40));

            EraseButton.PerformClick(null);

            var after = Pixels();
            var marked = 0;
            for (int y = 0; y < 48; y++)
            {
                // With size 9, size / 2 is 4 in integer division: columns 27 and 39 lie two pixels
                // beyond the brush's reach from column 33 and must stay untouched, while column 30
                // lies inside it and must change in at least one row.
                Assert.Equal(before[33 - size / 2 - 2, y], after[33 - size / 2 - 2, y]);
                Assert.Equal(before[33 + size / 2 + 2, y], after[33 + size / 2 + 2, y]);
                marked += before[33 - size / 2 + 1, y].Equals(after[33 - size / 2 + 1, y]) ? 0 : 1;
            }
            Assert.True(marked > 0);
        }

        // A brush stroke already drawn keeps its width when the size changes after it.
        [Fact]
        public void ABrushStrokeKeepsItsSizeWhenTheSizeChangesAfterIt()
        {
            App.Open(picture);
            var before = Pixels();
            BrushSize(7);
            Tool("ButtonBrushSelect");
            Drag(SelectCursor, (33, 6), (33, 23), (33, 40));
            // At size 30 the stroke would reach columns 18 to 48; checking that columns 27 and 39
            // stay untouched shows the stroke kept the width 7 it was drawn with, about 29.5 to
            // 36.5.
            BrushSize(30);

            EraseButton.PerformClick(null);

            var after = Pixels();
            Assert.True(after[33, 23].R > 60);
            for (int y = 0; y < 48; y++)
                Assert.True(before[27, y].Equals(after[27, y]) && before[39, y].Equals(after[39, y]), $"row {y} erased past the stroke");
        }

        [Fact]
        public void TheEraseBrushTakesBackTheMarkItPassesOver()
        {
            App.Open(picture);
            var before = Pixels();
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (27, 17), (39, 29));
            Drag(SelectCursor, (4, 4), (14, 14));
            Tool("ButtonBrushErase");
            BrushSize(20);
            // A size 20 brush along row 9 from column 6 to 12 reaches columns -4 to 22 and rows -1
            // to 19, taking in the whole second rectangle (4, 4) to (14, 14) but not the first.
            Drag(SelectCursor, (6, 9), (9, 9), (12, 9));

            EraseButton.PerformClick(null);

            var after = Pixels();
            // The square stays marked and is erased, while nothing in columns 0 to 19 and rows 0
            // to 15 changes, so the erase brush removed the second mark entirely.
            Assert.True(after[33, 23].R > 60);
            for (int x = 0; x < 20; x++)
                for (int y = 0; y < 16; y++)
                    Assert.Equal(before[x, y], after[x, y]);
        }

        [Fact]
        public void EraseStaysDisabledWithNothingMarked()
        {
            App.Open(picture);
            var before = Pixels();

            // Erase is disabled, so PerformClick returns without raising anything: the picture and
            // the Undo button must stay as they were.
            EraseButton.PerformClick(null);

            Assert.False(EraseButton.Enabled);
            Assert.Equal(before, Pixels());
            Assert.False(UndoButton.Enabled);
        }

        [Fact]
        public void TheCloneStampCopiesTheSourceUnderABrushOfThePanelsSize()
        {
            App.Open(picture);
            var before = Pixels();
            StartCloning();
            CloneSlider("SliderBrushSize", 8);
            CloneSlider("SliderFeather", 1);
            // Per the test further down, this first click only picks a source; pressing
            // ButtonSourcePoint and clicking (33, 23) then moves the source onto the middle of the
            // dark square.
            Drag(CloneCursor, (50, 40));
            App.Get<NSButton>(App.Get<PERSwitchButtonInternalController>(App.Get<PERSwitchButton>(ClonePanel, "ButtonSourcePoint"), "_internalButtonController"), "button").PerformClick(null);
            Drag(CloneCursor, (33, 23));

            // The stroke from (10, 10) to (11, 10) copies the square's dark pixels; a brush of 8
            // reaches columns 6 to 15, so columns 7 to 12 on row 10 must turn dark.
            Drag(CloneCursor, (10, 10), (11, 10));

            var after = Pixels();
            for (int x = 7; x < 13; x++)
                Assert.True(after[x, 10].R < 20, $"({x},10) not copied");
            // Row 20 is ten rows below the stroke, beyond the brush, and the source pixel itself
            // must not change.
            Assert.Equal(before[10, 20], after[10, 20]);
            Assert.Equal(before[33, 23], after[33, 23]);
            Assert.True(UndoButton.Enabled);
            Assert.True(PERImageDrawingView.sharedObject().IsModified);
        }

        [Fact]
        public void FeatherFromThePanelSoftensTheStampsEdge()
        {
            App.Open(picture);
            StartCloning();
            CloneSlider("SliderBrushSize", 12);
            CloneSlider("SliderFeather", 100);
            Drag(CloneCursor, (33, 23));

            Drag(CloneCursor, (10, 10));

            var after = Pixels();
            // The centre, copied from (33, 23), must stay dark. Columns 7 and 12 copy from columns
            // 30 and 35, still inside the dark square, so their lighter values come only from the
            // feathered edge.
            Assert.True(after[10, 10].R < 15);
            Assert.True(after[7, 10].R > 30 && after[12, 10].R > 30);
        }

        // Aligned keeps the offset of the first stroke for the next ones; without it each stroke starts
        // again at the source.
        [Fact]
        public void TheAlignedCheckboxDecidesWhereTheNextStrokeTakesFrom()
        {
            App.Open(picture);
            StartCloning();
            CloneSlider("SliderBrushSize", 8);
            Drag(CloneCursor, (33, 23));
            Drag(CloneCursor, (10, 10));
            // Aligned starts on: the first stroke fixed the offset (-23, -13), so (20, 10) copies
            // from (43, 23), right of the square, and must stay light.
            Drag(CloneCursor, (20, 10));
            Assert.True(Pixels()[20, 10].R > 60);

            var aligned = App.Get<NSButton>(ClonePanel, "CheckBoxAligned");
            // Turning Aligned off makes every stroke start again at the source, so both strokes
            // copy from (33, 23) and must come out dark.
            aligned.PerformClick(null);
            try
            {
                Drag(CloneCursor, (10, 30));
                Drag(CloneCursor, (20, 30));
                Assert.True(Pixels()[10, 30].R < 15 && Pixels()[20, 30].R < 15);
            }
            finally
            {
                // The checkbox is part of the shared editor and Dispose does not restore it, so it
                // is turned back on even when an assertion fails.
                aligned.PerformClick(null);
            }
        }

        [Fact]
        public void AStrokeBeforeAnySourceIsSetOnlyPicksTheSource()
        {
            App.Open(picture);
            var before = Pixels();
            StartCloning();

            // With no source set yet, the stroke only picks one: no pixel, Undo entry or modified
            // flag may change.
            Drag(CloneCursor, (10, 10), (20, 10));

            Assert.Equal(before, Pixels());
            Assert.False(UndoButton.Enabled);
            Assert.False(PERImageDrawingView.sharedObject().IsModified);
        }

        [Fact]
        public void UndoGivesBackThePictureFromBeforeTheEraseAndRedoTheErasedOne()
        {
            App.Open(picture);
            var before = Pixels();
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (28, 10), (38, 27));
            EraseButton.PerformClick(null);
            var erased = Pixels();

            UndoButton.PerformClick(null);
            // Undo must give back the exact pixels from before the erase, and Redo the erased
            // ones, not just a picture of the same size.
            Assert.Equal(before, Pixels());
            Assert.True(RedoButton.Enabled);

            RedoButton.PerformClick(null);
            Assert.Equal(erased, Pixels());
        }

        [Fact]
        public void UndoTakesBackAMarkAndRedoPutsItBackForErasing()
        {
            App.Open(picture);
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (28, 10), (38, 27));

            // The mark itself is an undo step: undoing it leaves nothing selected, so Erase turns
            // off, and Redo brings the selection back.
            UndoButton.PerformClick(null);
            Assert.False(EraseButton.Enabled);

            RedoButton.PerformClick(null);
            Assert.True(EraseButton.Enabled);
            EraseButton.PerformClick(null);
            Assert.True(Pixels()[33, 23].R > 60);
        }

        // Each picture opened starts with an empty history.
        [Fact]
        public void OpeningAnotherPictureLeavesNothingToUndo()
        {
            App.Open(picture);
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (28, 10), (38, 27));
            EraseButton.PerformClick(null);
            Assert.True(UndoButton.Enabled);

            // The erase left the picture modified, so opening another one raises the
            // unsaved-changes alert, which takes this queued answer.
            NSAlert.QueueAnswer(1001);
            App.Open(App.Picture(folder, "other.png"));

            Assert.False(UndoButton.Enabled);
            // The second picture's square is still dark and Undo is off, so neither the erase nor
            // its history carried over.
            Assert.True(Pixels()[33, 23].R < 15);
        }

        [Fact]
        public void UndoAndRedoTakeBackAndRepeatACloneStroke()
        {
            App.Open(picture);
            var before = Pixels();
            StartCloning();
            Drag(CloneCursor, (33, 23));
            Drag(CloneCursor, (10, 10));
            var stamped = Pixels();

            UndoButton.PerformClick(null);
            Assert.Equal(before, Pixels());

            RedoButton.PerformClick(null);
            Assert.Equal(stamped, Pixels());
        }

        // A square crop, then back to Select & Erase.
        void CropToASquare()
        {
            App.Get<NSButton>(editor, "subpanelCrop").PerformClick(null);
            var crop = App.Get<PERCropSubpanelViewController>(editor, "_cropSubpanelController");
            var format = App.Get<NSPopUpButton>(crop, "FormatMenu");
            // Choosing 1:1 and clicking the format menu applies it; Done then crops the 64 by 48
            // picture to 48 by 48.
            format.SelectItem("1:1");
            format.PerformClick(null);
            App.Get<NSButton>(crop, "buttonDone").PerformClick(null);
            Assert.Equal(new CGSize(48, 48), DrawingView.ImageSize);
            App.Get<NSButton>(editor, "subpanelSelect").PerformClick(null);
        }

        // The undo entry of a crop keeps its own tool when it is undone and redone from another tool, and the
        // picture counts as modified while an edit is left in it.
        [Fact]
        public void ACropUndoneAndRedoneFromSelectAndEraseComesBackCropped()
        {
            App.Open(picture);
            CropToASquare();
            var cropped = Pixels();

            UndoButton.PerformClick(null);
            Assert.Equal(new CGSize(64, 48), DrawingView.ImageSize);
            // Undoing the only edit leaves the picture unmodified; redoing it makes it modified
            // again.
            Assert.False(PERImageDrawingView.sharedObject().IsModified);

            RedoButton.PerformClick(null);
            Assert.Equal(new CGSize(48, 48), DrawingView.ImageSize);
            Assert.Equal(cropped, Pixels());
            Assert.True(PERImageDrawingView.sharedObject().IsModified);

            // An erase before the crop stays when the crop is undone.
            UndoButton.PerformClick(null);
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (28, 10), (38, 27));
            EraseButton.PerformClick(null);
            CropToASquare();
            UndoButton.PerformClick(null);
            Assert.True(Pixels()[33, 23].R > 60);
            Assert.True(PERImageDrawingView.sharedObject().IsModified);
        }

        // Each header of the right panel shows its picture shaded from black at the left edge to clear at the
        // middle.
        [Fact]
        public void TheRightPanelsHeadersAreShadedFromTheLeftEdge()
        {
            var outline = App.Get<NSOutlineView>(App.Window.RightPanelViewController, "PERRightPanelOutlineView");
            for (int row = 0; row < outline.RowCount; row++)
                if (outline.ItemAtRow(row) is HeaderDataSourceTemplate header)
                {
                    var image = header.headerBackgroundImage.CGImage;
                    var pixels = image.ToBGRA8((int)image.Width, (int)image.Height);
                    // Column 0 must be mostly opaque black and the rightmost column fully clear.
                    Assert.True(pixels[0, 0].A > 128 && pixels[0, 0].R == 0, header.headerTitle);
                    Assert.Equal(0, pixels[(int)image.Width - 1, 0].A);
                }
        }

        [Fact]
        public void TheZoomSliderAndStepperZoomThePictureAndItsOverlays()
        {
            App.Open(picture);
            var slider = App.Get<NSSlider>(editor, "imageZoomSlider");
            // The slider counts hundredths of zoom, so 400 means a zoom of 4 and 380 means 3.8.
            Assert.Equal(400, slider.IntValue);
            AssertZoom(4f);

            slider.IntValue = 380;
            slider.PerformClick(null);
            AssertZoom(3.8f);

            // One step of the stepper's down arrow is one slider unit: 3.8 becomes 3.79 and the
            // slider shows 379.
            StepperArrow("stepperArrowDown");
            AssertZoom(3.79f);
            Assert.Equal(379, slider.IntValue);

            // An erase keeps the zoom the user chose.
            Tool("ButtonRectangleSelect");
            Drag(SelectCursor, (28, 10), (38, 27));
            EraseButton.PerformClick(null);
            AssertZoom(3.79f);
            Assert.True(Pixels()[33, 23].R > 60);
        }

        // One slider activation moves the zoom by 40 at most, and the stepper stops at the largest zoom.
        [Fact]
        public void TheZoomMovesByFortyAtMostPerSliderEventAndNotPastTheLargest()
        {
            App.Open(picture);
            // 4 is the largest zoom, so the up arrow leaves it at 4.
            StepperArrow("stepperArrowUp");
            AssertZoom(4f);

            var slider = App.Get<NSSlider>(editor, "imageZoomSlider");
            slider.IntValue = 100;
            slider.PerformClick(null);
            // Asked to go from 400 to 100 in one activation, the zoom moves only 40 units, to 360,
            // a zoom of 3.6.
            AssertZoom(3.6f);
            Assert.Equal(360, slider.IntValue);
        }
    }
}
