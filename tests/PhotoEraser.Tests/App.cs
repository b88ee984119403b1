using System;
using System.IO;
using System.Reflection;
using AppKit;
using Foundation;
using PhotoEraser.Mac;
using SkiaSharp;

namespace PhotoEraser.Tests
{
    // Starts the program once through its own entry point (MainClass.Main), as a user's start does, and
    // gives the tests that drive it a few plain helpers.
    static class App
    {
        static MainWindow window;

        public static MainWindow Window
        {
            get
            {
                if (window == null)
                {
                    typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                    window = (MainWindow)NSApplication.SharedApplication.MainWindow;
                }
                return window;
            }
        }

        // Outlets and the controllers that the windows hold are private, as the program keeps them.
        public static T Get<T>(object owner, string name)
        {
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = type.GetField(name, flags);
                if (field != null)
                    return (T)field.GetValue(owner);
                var property = type.GetProperty(name, flags);
                if (property != null)
                    return (T)property.GetValue(owner);
            }
            throw new MissingMemberException(owner.GetType().Name, name);
        }

        public static void Idle() => NSRunLoop.Main.RunUntilIdle();

        // The home screen's Open tab, with the open panel answered by this path (null cancels it).
        public static void Open(string path)
        {
            var home = Get<PERHomeScreen>(Window, "_homeScreenContentView");
            if (path != null)
                NSOpenPanel.QueueAnswer(path);
            Get<NSButton>(Get<HomeMenuInternalButtonController>(Get<HomeMenuButton>(home, "openTabBtn"), "_internalButtonController"), "button").PerformClick(null);
            Idle();
        }

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "PhotoEraser.Tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A smooth gradient with a dark square in it, written as a PNG.
        public static string Picture(string folder, string name = "picture.png", int width = 64, int height = 48)
        {
            using var bitmap = new SKBitmap(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, x >= 30 && x < 36 && y >= 20 && y < 26 ? new SKColor(10, 10, 10) : new SKColor((byte)(60 + 2 * x), (byte)(50 + 3 * y), (byte)(120 + x + y)));
            var path = Path.Combine(folder, name);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(path, data.ToArray());
            return path;
        }
    }
}
