using System;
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
            NSUserDefaults.StandInFilePath = Path.Combine(Path.GetTempPath(), "PhotoEraser.Tests-" + Environment.ProcessId, "settings.plist");
    }

    public class SettingsTests : IDisposable
    {
        readonly string previousPath = NSUserDefaults.StandInFilePath;
        readonly string folder = Path.Combine(Path.GetTempPath(), "PERSettingsTests-" + Guid.NewGuid().ToString("N"));

        public SettingsTests() => NSUserDefaults.StandInFilePath = Path.Combine(folder, "settings.plist");

        public void Dispose()
        {
            NSUserDefaults.StandInFilePath = previousPath;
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
            Assert.True(File.Exists(NSUserDefaults.StandInFilePath));

            // A new instance loads the file from disk, as the program's next start does; its own
            // AddPERSettingVariablesIfNotExists must keep the stored values.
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
