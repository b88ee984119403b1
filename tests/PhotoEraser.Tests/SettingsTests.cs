using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Foundation;
using PhotoEraser.Mac;
using Xunit;

namespace PhotoEraser.Tests
{
    static class TestSettingsFolder
    {
        // Every test in this assembly keeps its settings in a temporary folder, never the user's own.
        [ModuleInitializer]
        internal static void Init() =>
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "PhotoEraser.Tests-" + Environment.ProcessId));
    }

    public class SettingsTests : IDisposable
    {
        readonly string previousFolder = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly string folder = Path.Combine(Path.GetTempPath(), "PERSettingsTests-" + Guid.NewGuid().ToString("N"));

        // Settings made from now on keep their file in this class's own config folder.
        public SettingsTests() => Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);

        // The file that the program keeps its settings in under the config folder XDG_CONFIG_HOME names.
        string SettingsFile => Path.Combine(folder, NSBundle.MainBundle.InfoDictionary.ObjectForKey(new NSString("CFBundleIdentifier")) + ".plist");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previousFolder);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsWrittenByTheProgramAreReadBackAfterARestart()
        {
            var settings = new PERSettings();
            settings.AddPERSettingVariablesIfNotExists();
            settings.addFavoritePath("/photos/holiday");
            settings.addFavoritePath("/photos/work");
            settings.removeFavoritePath("/photos/holiday");
            settings.SetInt(42, settings.BrushSliderValueKey);
            settings.Synchronize();
            Assert.True(File.Exists(SettingsFile));

            // The program starts again in a process of its own on the same settings file: its start
            // (AddPERSettingVariablesIfNotExists) must keep the stored values, which are read back here.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PhotoEraser.Mac.dll")) { RedirectStandardOutput = true };
            start.Environment["XDG_CONFIG_HOME"] = folder;
            using (var program = Process.Start(start))
            {
                Assert.Contains("window shown: SolneVo Photo Eraser", program.StandardOutput.ReadToEnd());
                program.WaitForExit();
            }
            var restarted = new PERSettings();
            restarted.AddPERSettingVariablesIfNotExists();
            Assert.Equal(42, (int)restarted.IntForKey(restarted.BrushSliderValueKey));
            Assert.Equal(30, (int)restarted.IntForKey(restarted.CloneBrushSliderValueKey));
            Assert.Equal(100, (int)restarted.IntForKey(restarted.CloneFeatherSliderValueKey));
            Assert.True(restarted.BoolForKey(restarted.CloneIsAlignedValueKey));
            Assert.Empty(restarted.ArrayForKey(restarted.RecentFilePathsArrayKey));
            Assert.True(restarted.isFavorite("/photos/work"));
            Assert.False(restarted.isFavorite("/photos/holiday"));
        }

        [Fact]
        public void AFavouriteAddedTwiceStaysUntilRemovedTwice()
        {
            var settings = new PERSettings();
            settings.AddPERSettingVariablesIfNotExists();
            settings.addFavoritePath("/photos");
            settings.addFavoritePath("/photos");

            settings.removeFavoritePath("/photos");
            Assert.True(settings.isFavorite("/photos"));
            Assert.False(settings.isFavorite("/photos/"));

            settings.removeFavoritePath("/photos");
            Assert.False(settings.isFavorite("/photos"));
        }
    }
}
