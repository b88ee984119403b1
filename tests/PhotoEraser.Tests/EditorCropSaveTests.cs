using System;
using System.IO;
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEditor.Shared;
using PhotoEraser.Mac;
using Xunit;
using Xunit.Abstractions;

namespace PhotoEraser.Tests
{
    // Editor jobs of issue 6: crop and rotate, save, the unsaved-work prompt and the panel toggles, each
    // from the home screen's Open tab.
    public class EditorCropSaveTests : IDisposable
    {
        readonly ITestOutputHelper output;
        public EditorCropSaveTests(ITestOutputHelper output) => this.output = output;

        static PEREditorScreenController Editor => App.Get<PEREditorScreenController>(App.Window, "_editorViewController");
        static PERCropSubpanelViewController CropPanel => App.Get<PERCropSubpanelViewController>(Editor, "_cropSubpanelController");
        static ImageDrawingView Picture => App.Get<ImageDrawingView>(Editor, "imageDrawingView");
        static CGSize PictureSize => Picture.Image.Size;
        static NSMenuItem AppMenu(string outlet) => App.Get<NSMenuItem>(NSApplication.SharedApplication.Delegate, outlet);
        static void Click(object owner, string button) => App.Get<NSButton>(owner, button).PerformClick(null);
        static NSEvent Mouse(NSEventType type, CGPoint p) => NSEvent.MouseEvent(type, p, 0, 0, 0, null, 0, 1, 1);

        // Each test ends on the home screen with nothing unsaved, as it began.
        public void Dispose()
        {
            if (PERImageDrawingView.sharedObject().IsModified)
                NSAlert.QueueAnswer(1001);
            AppMenu("menuButtonHome").PerformClick();
            App.Idle();
        }

        static void Open(string path)
        {
            var home = App.Get<PERHomeScreen>(App.Window, "_homeScreenContentView");
            NSOpenPanel.QueueAnswer(path);
            Click(App.Get<HomeMenuInternalButtonController>(App.Get<HomeMenuButton>(home, "openTabBtn"), "_internalButtonController"), "button");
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

        // Presses in the middle of the view and drags by (dx, dy) in window coordinates.
        static void Drag(NSView view, double dx, double dy)
        {
            var start = view.ConvertPointToView(new CGPoint(view.Bounds.GetMidX(), view.Bounds.GetMidY()), null);
            var end = new CGPoint(start.X + dx, start.Y + dy);
            view.MouseDown(Mouse(NSEventType.LeftMouseDown, start));
            view.MouseDragged(Mouse(NSEventType.LeftMouseDragged, end));
            view.MouseUp(Mouse(NSEventType.LeftMouseUp, end));
        }

        [Fact]
        public void CropGivesThePictureTheChosenRatio()
        {
            Open(App.Picture(App.NewFolder(), "crop.png", 400, 300));
            CropTool();
            Format("3:4");
            Crop();
            Assert.Equal(300, (double)PictureSize.Height);
            Assert.InRange((double)PictureSize.Width, 224, 226);
            Assert.True(PERImageDrawingView.sharedObject().IsModified);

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
            Open(App.Picture(App.NewFolder(), "turn.png", 400, 300));
            CropTool();
            Angle(10);
            Assert.Equal(10, DisplayingImageModel.Instance.Angle);
            Assert.Equal(10, Picture.Angle);

            var stepper = App.Get<PERStepper>(CropPanel, "angleStepper");
            Click(App.Get<PERStepperInternalController>(stepper, "_internalStepperController"), "stepperArrowUp");
            Assert.Equal(11, DisplayingImageModel.Instance.Angle);
            Assert.Equal(11, Picture.Angle);

            // A full handle's width dragged to the left is 90 degrees back: 6 points of 60 are 9.
            Drag(App.Get<CursorView>(CropBox, "rotateTl"), -6, 0);
            Assert.Equal(2, DisplayingImageModel.Instance.Angle);
            Assert.Equal(2, Picture.Angle);
            Assert.Equal(2, stepper.Value);
            Assert.Equal(2, App.Get<PERSlider>(CropPanel, "angleSlider").IntValue);

            Angle(0);
            Assert.Equal(0, Picture.Angle);
        }

        [Fact]
        public void ACropBoxWhoseCornerLeavesTheTurnedPictureIsPulledBackOntoIt()
        {
            Open(App.Picture(App.NewFolder(), "corner.png", 400, 300));
            CropTool();
            Format("Custom");
            var view = CropBox.View.Bounds.Size;
            Assert.Equal(new CGSize(440, 330), new CGSize(Math.Round((double)view.Width), Math.Round((double)view.Height)));
            // A box in the lower right, 30 points from the right and bottom edges: turned by 10 degrees,
            // only its bottom-right corner is off the picture.
            Drag(App.Get<CursorView>(CropBox, "cornerTl"), 200, -80);
            Drag(App.Get<CursorView>(CropBox, "cornerBr"), -30, 30);
            Assert.Equal(new CGRect(200, 80, 210, 220), CropBox.CropRect);
            Assert.False(OnPicture(CropBox.CropRect, view, 10));

            Angle(10);
            output.WriteLine($"{CropBox.CropRect}");
            Assert.True(OnPicture(CropBox.CropRect, view, 10));
            Assert.True(CropBox.CropRect.Width > 150 && CropBox.CropRect.Height > 150);

            Crop();
            var size = PictureSize;
            var pixels = Picture.Image.CGImage.ToBGRA8((int)size.Width, (int)size.Height);
            foreach (var p in pixels)
                Assert.False(p.R == 255 && p.G == 0 && p.B == 0, "the canvas fill shows in the cropped picture");
            Assert.Equal(0, DisplayingImageModel.Instance.Angle);
        }
    }
}
