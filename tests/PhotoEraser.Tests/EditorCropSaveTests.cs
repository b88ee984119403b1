using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;
using PhotoEraser.Mac;
using SolneVo.Imaging.Utils;
using Xunit;

namespace PhotoEraser.Tests
{
    // Editor jobs of issue 6: crop and rotate, save, the unsaved-work prompt and the panel toggles, each
    // from the home screen's Open tab.
    public class EditorCropSaveTests : IDisposable
    {
        static PEREditorScreenController Editor => App.Get<PEREditorScreenController>(App.Window, "_editorViewController");
        static PERCropSubpanelViewController CropPanel => App.Get<PERCropSubpanelViewController>(Editor, "_cropSubpanelController");
        static ImageDrawingView Picture => App.Get<ImageDrawingView>(Editor, "imageDrawingView");
        static CGSize PictureSize => Picture.Image.Size;
        static bool Modified => PERImageDrawingView.sharedObject().IsModified;
        static bool OnHome => !App.Get<PERHomeScreen>(App.Window, "_homeScreenContentView").Hidden;
        static NSMenuItem AppMenu(string outlet) => App.Get<NSMenuItem>(NSApplication.SharedApplication.Delegate, outlet);
        static void Click(object owner, string button) => App.Get<NSButton>(owner, button).PerformClick(null);
        static NSEvent Mouse(NSEventType type, CGPoint p) => NSEvent.MouseEvent(type, p, 0, 0, 0, null, 0, 1, 1);

        // Each test ends on the home screen with nothing unsaved, as it began.
        public void Dispose()
        {
            if (Modified)
                NSAlert.QueueAnswer(1001);
            AppMenu("menuButtonHome").PerformClick();
            App.Idle();
        }

        // Opens the crop panel afresh (a panel left open by an earlier visit is closed first).
        static void CropTool()
        {
            if (Editor.IsCropRightPanelSubpanelVisible)
                Click(Editor, "subpanelCrop");
            Click(Editor, "subpanelCrop");
            App.Idle();
        }

        static void Format(string title) => App.Get<NSPopUpButton>(CropPanel, "FormatMenu").Menu.ItemWithTitle(title).PerformClick();

        static void Switch(string name) =>
            Click(App.Get<PERSwitchButtonInternalController>(App.Get<PERSwitchButton>(CropPanel, name), "_internalButtonController"), "button");

        static void Crop()
        {
            Click(CropPanel, "buttonDone");
            App.Idle();
        }

        // An edit that leaves unsaved work: the picture cropped to a square.
        static void OpenAndEdit(string path)
        {
            App.Open(path);
            CropTool();
            Format("1:1");
            Crop();
            Assert.True(Modified);
        }

        static CropViewInternalController CropBox => App.Get<CropViewInternalController>(App.Get<CropView>(Editor, "cropView"), "_internalCropController");

        static void Angle(int degrees)
        {
            var slider = App.Get<PERSlider>(CropPanel, "angleSlider");
            slider.IntValue = degrees;
            slider.PerformClick(null);
        }

        // Whether every corner of the crop box (view points, Y down) lies on the picture as ImageDrawingView
        // draws it: turned clockwise by the angle about the view's centre and shrunk until it fits.
        static bool OnPicture(CGRect box, CGSize view, int angle)
        {
            double a = angle * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a), w = (double)view.Width, h = (double)view.Height;
            double f = Math.Min(w / (w * Math.Abs(c) + h * Math.Abs(s)), h / (w * Math.Abs(s) + h * Math.Abs(c)));
            foreach (var (x, y) in new[] { (box.Left, box.Top), (box.Right, box.Top), (box.Left, box.Bottom), (box.Right, box.Bottom) })
            {
                double dx = (double)x - w / 2, dy = h / 2 - (double)y;
                if (Math.Abs(dx * c - dy * s) > f * w / 2 + 1 || Math.Abs(dx * s + dy * c) > f * h / 2 + 1)
                    return false;
            }
            return true;
        }

        static int Brightness(Bgra8 p) => p.R + p.G + p.B;

        // Presses in the middle of the view and drags through each of these offsets from there, in window
        // coordinates.
        static void Drag(NSView view, params (double X, double Y)[] offsets)
        {
            var start = view.ConvertPointToView(new CGPoint(view.Bounds.GetMidX(), view.Bounds.GetMidY()), null);
            var end = start;
            view.MouseDown(Mouse(NSEventType.LeftMouseDown, start));
            foreach (var offset in offsets)
            {
                end = new CGPoint(start.X + offset.X, start.Y + offset.Y);
                view.MouseDragged(Mouse(NSEventType.LeftMouseDragged, end));
            }
            view.MouseUp(Mouse(NSEventType.LeftMouseUp, end));
        }

        [Fact]
        public void CropGivesThePictureTheChosenRatio()
        {
            App.Open(App.Picture(App.NewFolder(), "crop.png", 400, 300));
            CropTool();
            Format("3:4");
            // The switch that is already on ignores the click, so the chosen format stays.
            Switch("switchPortraitOrientation");
            Assert.Equal(CropFormat.Format3_4, CropBox.Format);
            Crop();
            Assert.Equal(300, (double)PictureSize.Height);
            Assert.InRange((double)PictureSize.Width, 224, 226);
            Assert.True(Modified);

            Switch("switchLandscapeOrientation");
            Format("16:9");
            var width = PictureSize.Width;
            Crop();
            Assert.Equal(width, PictureSize.Width);
            Assert.InRange((double)PictureSize.Height, width * 9 / 16 - 1, width * 9 / 16 + 1);

            Format("Original");
            var before = PictureSize;
            Crop();
            Assert.Equal(before, PictureSize);
        }

        [Fact]
        public void TheAngleSliderStepperAndRotateHandleTurnThePictureThroughTheModel()
        {
            App.Open(App.Picture(App.NewFolder(), "turn.png", 400, 300));
            CropTool();
            Angle(10);
            Assert.Equal(10, DisplayingImageModel.Instance.Angle);
            Assert.Equal(10, Picture.Angle);

            var stepper = App.Get<PERStepper>(CropPanel, "angleStepper");
            Click(App.Get<PERStepperInternalController>(stepper, "_internalStepperController"), "stepperArrowUp");
            Assert.Equal(11, DisplayingImageModel.Instance.Angle);
            Assert.Equal(11, Picture.Angle);

            // A full handle's width dragged to the left is 90 degrees back: 6 points of 60 are 9, in one move
            // or in three.
            var handle = App.Get<CursorView>(CropBox, "rotateTl");
            Drag(handle, (-6, 0));
            Assert.Equal(2, DisplayingImageModel.Instance.Angle);
            Drag(handle, (-2, 0), (-4, 0), (-6, 0));
            Assert.Equal(-7, DisplayingImageModel.Instance.Angle);
            Angle(2);
            Assert.Equal(2, Picture.Angle);
            Assert.Equal(2, stepper.Value);
            Assert.Equal(2, App.Get<PERSlider>(CropPanel, "angleSlider").IntValue);

            Angle(0);
            Assert.Equal(0, Picture.Angle);
        }

        [Fact]
        public void ACropBoxWhoseCornerLeavesTheTurnedPictureIsPulledBackOntoIt()
        {
            App.Open(App.Picture(App.NewFolder(), "corner.png", 400, 300));
            CropTool();
            Format("Custom");
            var view = CropBox.View.Bounds.Size;
            Assert.Equal(new CGSize(440, 330), new CGSize(Math.Round((double)view.Width), Math.Round((double)view.Height)));
            // Boxes whose bottom-right corner alone is off the picture once it is turned: one in the lower
            // right turned by 10 degrees, one below the middle turned back by 30.
            Drag(App.Get<CursorView>(CropBox, "cornerTl"), (200, -80));
            Drag(App.Get<CursorView>(CropBox, "cornerBr"), (-30, 30));
            Assert.Equal(new CGRect(200, 80, 210, 220), CropBox.CropRect);
            Assert.False(OnPicture(CropBox.CropRect, view, 10));
            Angle(10);
            Assert.True(OnPicture(CropBox.CropRect, view, 10));
            Assert.True(CropBox.CropRect.Width > 150 && CropBox.CropRect.Height == 220);

            Angle(0);
            Format("Original");
            Format("Custom");
            Drag(App.Get<CursorView>(CropBox, "cornerTl"), (100, -120));
            Drag(App.Get<CursorView>(CropBox, "cornerBr"), (-100, 100));
            Assert.Equal(new CGRect(100, 120, 240, 110), CropBox.CropRect);
            Assert.False(OnPicture(CropBox.CropRect, view, -30));
            Angle(-30);
            Assert.True(OnPicture(CropBox.CropRect, view, -30));
            Assert.True(CropBox.CropRect.Width > 200 && CropBox.CropRect.Height == 110);

            Crop();
            var size = PictureSize;
            var pixels = CroppedWithoutCanvas();
            // Green follows the picture's rows; along a row of the cut-out it changes, as the picture was turned.
            int row = (int)size.Height / 2, least = 255, most = 0;
            for (int x = 0; x < size.Width; x++)
                (least, most) = (Math.Min(least, pixels[x, row].G), Math.Max(most, pixels[x, row].G));
            Assert.True(most - least > 50);
            Assert.Equal(0, DisplayingImageModel.Instance.Angle);
        }

        // The turned picture is drawn on a transparent canvas before the box is cut out: at most the pixel or
        // two where a corner meets the picture's edge may show it.
        static Bgra8[,] CroppedWithoutCanvas()
        {
            var size = PictureSize;
            var pixels = Picture.Image.CGImage.ToBGRA8((int)size.Width, (int)size.Height);
            for (int x = 0; x < size.Width; x++)
                for (int y = 0; y < size.Height; y++)
                    if (pixels[x, y].A == 0)
                        Assert.True(Math.Min(x, size.Width - 1 - x) < 3 && Math.Min(y, size.Height - 1 - y) < 3, $"canvas at {x},{y}");
            return pixels;
        }

        [Fact]
        public void ACornerOfTheCanvasThatTheTurnedPictureLeavesIsCutOutTransparent()
        {
            App.Open(App.Picture(App.NewFolder(), "uncovered.png", 400, 300));
            CropTool();
            Format("Custom");
            Angle(10);
            // The box's top-left corner dragged back out to the view's, where the turned picture is not.
            Drag(App.Get<CursorView>(CropBox, "cornerTl"), (-400, 400));
            Crop();
            var pixels = Picture.Image.CGImage.ToBGRA8((int)PictureSize.Width, (int)PictureSize.Height);
            Assert.Equal(0, pixels[0, 0].A);
            Assert.Equal(255, pixels[(int)PictureSize.Width / 2, (int)PictureSize.Height / 2].A);
        }

        [Fact]
        public void ABoxOfAFormatShrinksAboutItsCentreOntoTheTurnedPicture()
        {
            // The box as Crop starts it (Original), turned by the slider in five steps; then 3:4 chosen while the
            // picture is already turned; last a tall picture, which turned fills the view's width, not its height.
            foreach (var (angle, format, width, height, tall) in new[] { (15, null, 143, 86, false), (-20, null, 133, 80, false), (-12, "3:4", 80, 106, false), (15, null, 86, 143, true) })
            {
                App.Open(App.Picture(App.NewFolder(), "format.png", tall ? 120 : 200, tall ? 200 : 120));
                CropTool();
                for (int step = 1; step <= 5; step++)
                    Angle(angle * step / 5);
                if (format != null)
                {
                    Switch("switchLandscapeOrientation");
                    Switch("switchPortraitOrientation");
                    Format(format);
                }
                Assert.True(OnPicture(CropBox.CropRect, CropBox.View.Bounds.Size, angle));
                Crop();
                Assert.InRange((double)PictureSize.Width, width - 1, width + 1);
                Assert.InRange((double)PictureSize.Height, height - 1, height + 1);
                CroppedWithoutCanvas();
                Dispose();
            }
        }

        [Fact]
        public void SaveWritesEveryOfferedTypeWithTheEdits()
        {
            var folder = App.NewFolder();
            OpenAndEdit(App.Picture(folder, "save.png", 200, 150));
            Assert.Equal(new CGSize(150, 150), PictureSize);

            // The editor's Save for every type, then the app menu's.
            var paths = Array.ConvertAll(new[] { "png", "jpeg", "jpg", "gif", "tiff", "ico", "bmp" }, type => Path.Combine(folder, "button." + type));
            foreach (var path in paths)
            {
                NSSavePanel.QueueAnswer(path);
                Click(Editor, "imageSaveChanges");
                Assert.False(Modified);
            }
            NSSavePanel.QueueAnswer(Path.Combine(folder, "menu.png"));
            AppMenu("menuButtonSave").PerformClick();
            App.Idle();

            // The dark square, 30 to 35 across in the picture, is 5 to 10 across after the crop.
            foreach (var path in paths.Append(Path.Combine(folder, "menu.png")))
            {
                var image = new NSImage(path);
                Assert.Equal(new CGSize(150, 150), image.Size);
                var pixels = image.CGImage.ToBGRA8(150, 150);
                Assert.True(Brightness(pixels[7, 22]) < 100, path);
                Assert.True(Brightness(pixels[20, 22]) > 300, path);
            }

            // The written file opens again in the editor.
            AppMenu("menuButtonHome").PerformClick();
            App.Open(Path.Combine(folder, "button.jpg"));
            Assert.Equal(new CGSize(150, 150), PictureSize);
        }

        [Fact]
        public void SaveWithoutAPictureOrWithTheSavePanelCancelledWritesNothing()
        {
            var folder = App.NewFolder();
            OpenAndEdit(App.Picture(folder, "cancel.png", 200, 150));
            NSSavePanel.QueueAnswer(null);
            Click(Editor, "imageSaveChanges");
            Assert.Equal(new[] { Path.Combine(folder, "cancel.png") }, Directory.GetFiles(folder));
            Assert.True(Modified);
            NSAlert.QueueAnswer(1001);
            AppMenu("menuButtonHome").PerformClick();

            // A file that cannot be read leaves the editor without a picture: Save shows no panel.
            var broken = Path.Combine(folder, "broken.png");
            File.WriteAllText(broken, "not a picture");
            App.Open(broken);
            Assert.False(OnHome);
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                AppMenu("menuButtonSave").PerformClick();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.DoesNotContain("save panel", printed.ToString());
        }

        [Fact]
        public void HomeAsksAboutUnsavedWorkAndGoesOnlyWhenItIsSavedOrDropped()
        {
            var folder = App.NewFolder();
            OpenAndEdit(App.Picture(folder, "home.png", 200, 150));

            NSAlert.QueueAnswer(1002);
            AppMenu("menuButtonHome").PerformClick();
            Assert.False(OnHome);
            Assert.True(Modified);

            // Save, then the save panel cancelled: the save failed, so the editor stays.
            NSAlert.QueueAnswer(1000);
            NSSavePanel.QueueAnswer(null);
            AppMenu("menuButtonHome").PerformClick();
            Assert.False(OnHome);
            Assert.True(Modified);

            var saved = Path.Combine(folder, "home-saved.png");
            NSAlert.QueueAnswer(1000);
            NSSavePanel.QueueAnswer(saved);
            AppMenu("menuButtonHome").PerformClick();
            Assert.True(OnHome);
            Assert.False(Modified);
            Assert.Equal(new CGSize(150, 150), new NSImage(saved).Size);
        }

        [Fact]
        public void OpeningAnotherPictureAsksAboutUnsavedWorkFirst()
        {
            var folder = App.NewFolder();
            OpenAndEdit(App.Picture(folder, "first.png", 200, 150));
            NSOpenPanel.QueueAnswer(App.Picture(folder, "second.png", 100, 80));

            // Cancel: the open panel is not shown and the work stays.
            NSAlert.QueueAnswer(1002);
            AppMenu("menuButtonOpen").PerformClick();
            App.Idle();
            Assert.Equal(new CGSize(150, 150), PictureSize);
            Assert.True(Modified);

            NSAlert.QueueAnswer(1001);
            AppMenu("menuButtonOpen").PerformClick();
            App.Idle();
            Assert.Equal(new CGSize(100, 80), PictureSize);
            Assert.False(Modified);
            Assert.Equal(new[] { "first.png", "second.png" }, Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName));
        }

        // Quits from the app menu while the main loop runs, as a user does; tells whether the loop went on to
        // the work queued after it.
        static bool QuitKeepsRunning()
        {
            var ranOn = false;
            NSOperationQueue.MainQueue.AddOperation(() => AppMenu("menuButtonQuit").PerformClick());
            NSOperationQueue.MainQueue.AddOperation(() => ranOn = true);
            NSApplication.SharedApplication.RunModalForWindow(new NSWindow());
            var keptRunning = ranOn;
            App.Idle();
            return keptRunning;
        }

        [Fact]
        public void QuitAsksAboutUnsavedWorkAndQuitsOnlyWhenItIsDropped()
        {
            OpenAndEdit(App.Picture(App.NewFolder(), "quit.png", 200, 150));

            NSAlert.QueueAnswer(1002);
            Assert.True(QuitKeepsRunning());
            Assert.True(Modified);
            Assert.False(OnHome);

            NSAlert.QueueAnswer(1001);
            Assert.False(QuitKeepsRunning());
            Assert.False(Modified);
        }

        [Fact]
        public void ThePanelTogglesHideAndShowThePanelsAndTheScrollerTakesTheRoom()
        {
            App.Open(App.Picture(App.NewFolder(), "panels.png", 200, 150));
            var scroller = App.Get<NSView>(Editor, "middlePanelScroller");
            var right = App.Get<NSView>(Editor, "rightPanel");
            var bottom = App.Get<NSView>(Editor, "bottomPanel");
            var frame = scroller.Frame;
            var (rightWidth, bottomHeight) = (right.Frame.Width, bottom.Frame.Height);

            Click(Editor, "toggleRightPanelViewBtn");
            App.Idle();
            Assert.True(right.Hidden);
            Assert.Equal(NSCellStateValue.Off, App.Get<NSButton>(Editor, "toggleRightPanelViewBtn").State);
            Assert.Equal(new CGRect(frame.X, frame.Y, frame.Width + rightWidth, frame.Height), scroller.Frame);

            Click(Editor, "toggleBottomPanelViewBtn");
            App.Idle();
            Assert.True(bottom.Hidden);
            Assert.Equal(new CGRect(frame.X, 0, frame.Width + rightWidth, frame.Height + bottomHeight), scroller.Frame);

            Click(Editor, "toggleRightPanelViewBtn");
            Click(Editor, "toggleBottomPanelViewBtn");
            App.Idle();
            Assert.False(right.Hidden || bottom.Hidden);
            Assert.Equal(frame, scroller.Frame);
        }
    }
}
