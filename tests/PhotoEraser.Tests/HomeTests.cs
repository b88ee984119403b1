/*
 * UI tests that drive the photo eraser app from its home screen: help and recent tabs, opening
 * pictures, the editor's file browser, the app menu, the About window, and settings that must
 * survive a restart. Each test reaches controls through the App helpers by outlet name, clicks
 * them, and lets App.Idle finish the work those clicks start. Console output is captured to check
 * side effects such as opening the homepage or showing alerts. Settings that outlive a restart are
 * read back through a freshly built PERSettings instead of the live objects. Dispose returns the
 * program to the home screen's recent tab and deletes the test folder, so every test starts from
 * the same state.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using PhotoEraser.Mac;
using Xunit;

namespace PhotoEraser.Tests
{
    // Home screen, recent files, the editor's file browser, the app menu, About, Homepage and settings kept
    // across a restart, each driven from the home screen as a user reaches it.
    public class HomeTests : IDisposable
    {
        /// <summary>
        /// The exact line the app prints when it opens its homepage; Count matches it against
        /// trimmed console lines.
        /// </summary>
        const string Homepage = "open url: http://www.solnevo.example";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own scratch folder,
        /// which Dispose deletes.
        /// </summary>
        readonly string folder = App.NewFolder();
        readonly MainWindow window = App.Window;

        // Back to the home screen's recent list without unsaved work, as every test must leave the program.
        public void Dispose()
        {
            // An alert answer is queued only when the picture has unsaved changes, so going home
            // does not stop on the alert.
            if (PERImageDrawingView.sharedObject().IsModified)
                NSAlert.QueueAnswer(1001);
            GoHome();
            // Going home alone does not reset the tab, so the recent tab is pressed to leave the
            // home screen as the next test expects it.
            Tab("recentTabBtn").PerformClick(null);
            App.Idle();
            // Deleted recursively, because tests add subfolders and extra files inside it.
            Directory.Delete(folder, true);
        }

        #region Helpers
        PERHomeScreen Home => App.Get<PERHomeScreen>(window, "_homeScreenContentView");
        NSView Bottom => App.Get<NSView>(Home, "bottomContentView");
        NSCollectionView RecentList => PERRecentFileBrowserController.sharedObject().View.recentFilesCollectionView;
        string[] RecentPaths => PERRecentFileBrowserController.sharedObject().RecentFilePathsArray.Select(p => p.ToString()).ToArray();
        /// <summary>
        /// A new PERSettings reads the stored recent list, so the result is what would survive a
        /// restart, not the in-memory list.
        /// </summary>
        static string[] StoredRecentPaths
        {
            get
            {
                var restarted = new PERSettings();
                return restarted.ArrayForKey(restarted.RecentFilePathsArrayKey).Select(p => p.ToString()).ToArray();
            }
        }
        /// <summary>
        /// Null when no picture is open, because of the null-conditional access.
        /// </summary>
        static string Current => PERImageDrawingView.sharedObject().FilePath?.Path;
        AppDelegate Delegate => (AppDelegate)NSApplication.SharedApplication.Delegate;
        NSMenuItem MenuItem(string outlet) => App.Get<NSMenuItem>(Delegate, outlet);
        PEREditorScreenController Editor => App.Get<PEREditorScreenController>(window, "_editorViewController");
        FileBrowserViewController Browser => App.Get<FileBrowserViewController>(Editor, "_fileBrowserController");
        NSButton BrowserButton(string outlet) => App.Get<NSButton>(Browser, outlet);
        NSTextField PathField => App.Get<NSTextField>(Browser, "pathLabel");
        /// <summary>
        /// Sorted by name, so assertions do not depend on the order of the array controller's
        /// arranged objects.
        /// </summary>
        string[] Listed => Browser.View.fileArrayController.ArrangedObjects().Select(m => ((FileBrowserModel)m).fileName).OrderBy(n => n).ToArray();

        /// <summary>
        /// Each home tab is a HomeMenuButton whose internal controller owns the real NSButton.
        /// Passing home lets a test press a tab on a separately built home screen.
        /// </summary>
        NSButton Tab(string outlet, PERHomeScreen home = null) =>
            App.Get<NSButton>(App.Get<HomeMenuInternalButtonController>(App.Get<HomeMenuButton>(home ?? Home, outlet), "_internalButtonController"), "button");

        // The file browser's own Open button, from the editor.
        void OpenFromBrowser(string path)
        {
            // The queued path answers the panel that the Open button shows; it must be queued
            // before the click, because the panel is answered during the click.
            NSOpenPanel.QueueAnswer(path);
            BrowserButton("fileOpenButton").PerformClick(null);
            App.Idle();
        }

        void GoHome()
        {
            MenuItem("menuButtonHome").PerformClick();
            App.Idle();
        }

        // A press in the middle of the item that shows the picture at this path, handed to the collection view.
        static void Choose(NSCollectionView list, string path)
        {
            // Matches by the model's file path read as a URL, and assumes subviews follow the
            // order of Content. A path that is not listed gives -1, and the Subviews lookup then
            // throws.
            int index = Array.FindIndex(list.Content, m => new NSUrl(((FileBrowserModel)m).filePath).Path == path);
            var item = list.Subviews[index];
            // Passing null converts to window coordinates, which the mouse event's location needs.
            var at = item.ConvertPointToView(new CGPoint(item.Bounds.GetMidX(), item.Bounds.GetMidY()), null);
            // A single left-button down (click count 1) with no modifiers, sent straight to the
            // collection view's MouseDown.
            list.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, at, 0, 0, 0, null, 0, 1, 1));
            App.Idle();
        }

        void TypePath(string path)
        {
            PathField.StringValue = path;
            // Fires the field's action after its text is set, as entering the path would.
            PathField.PerformClick(null);
            App.Idle();
        }

        static string Printed(Action action)
        {
            // The previous writer is put back in finally, so a failing action cannot leave the
            // console redirected for later tests.
            var saved = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(saved);
            }
            return text.ToString();
        }

        /// <summary>
        /// Counts whole trimmed lines only. For "x\n open url: y \nz" with line "open url: y" the
        /// result is 1, but a line that only contains it does not count.
        /// </summary>
        static int Count(string text, string line) => text.Split('\n').Count(l => l.Trim() == line);

        // Clicks something that runs the About window modally; while it runs, reads its info label and closes
        // it with its Close button, as the user does.
        static string About(Action click)
        {
            string info = null;
            // The posted block runs while the modal session spins the main run loop. Posting after
            // click would be too late, because click does not return until the window is closed.
            NSRunLoop.Main.Post(() =>
            {
                var about = (PERAboutWindow)NSApplication.SharedApplication.KeyWindow;
                info = App.Get<NSTextField>(about, "applicationInfoLabel").StringValue;
                App.Get<NSButton>(about, "closeButton").PerformClick(null);
            });
            click();
            // Once About has closed, the main window must be the app's window again.
            Assert.Same(App.Window, NSApplication.SharedApplication.MainWindow);
            return info;
        }
        #endregion

        [Fact]
        public void TheHelpTabShowsItsButtonsWhoseHomepageAndAboutWork()
        {
            // The tab is switched to help, away, then back, so the check covers help replacing the
            // recent view rather than stacking with it.
            Tab("helpTabBtn").PerformClick(null);
            Tab("recentTabBtn").PerformClick(null);
            Tab("helpTabBtn").PerformClick(null);

            var help = App.Get<NSView>(Home, "helpView");
            // The bottom area must hold the help view and nothing else.
            Assert.Equal(new[] { help }, Bottom.Subviews);
            Assert.Same(help, App.Get<NSButton>(Home, "homePageBtn").Superview);
            Assert.Same(help, App.Get<NSButton>(Home, "aboutBtn").Superview);
            // Exactly one homepage line: one click must not open the page twice.
            Assert.Equal(1, Count(Printed(() => App.Get<NSButton>(Home, "homePageBtn").PerformClick(null)), Homepage));
            // About returns the info label's text. The outer Printed collects the window-shown
            // line checked next.
            var shown = Printed(() => Assert.StartsWith("Version 1.0\n", About(() => App.Get<NSButton>(Home, "aboutBtn").PerformClick(null))));
            Assert.Equal(1, Count(shown, "window shown: About Window Title"));
        }

        [Fact]
        public void ReadingTheHomeScreensViewAgainKeepsTheTabShown()
        {
            var controller = new PERHomeScreenController();
            var home = controller.View;
            Tab("helpTabBtn", home).PerformClick(null);

            // Reading View again must return the same view without rebuilding it, so the help tab
            // chosen on it stays shown.
            Assert.Same(home, controller.View);
            Assert.Equal(new[] { App.Get<NSView>(home, "helpView") }, App.Get<NSView>(home, "bottomContentView").Subviews);
        }

        [Fact]
        public void AboutChosenWhileTheSplashShowsStaysOpenWhenTheSplashCloses()
        {
            var splash = App.Get<PERSplashWindowController>(Delegate, "splashWindowController").Window;
            // The splash closes inside the modal session started by the menu click; About must
            // still be the key window when its own posted block runs.
            NSRunLoop.Main.Post(() => splash.Close());
            Assert.StartsWith("Version 1.0\n", About(() => MenuItem("menuButtonAbout").PerformClick()));
        }

        [Fact]
        public void TheRecentTabShowsTheRecentListAndTheOpenTabOpensTheChosenPicture()
        {
            var picture = App.Picture(folder, "a.png");
            // Pressing the open tab alone leaves the home screen visible; only opening a picture
            // hides it.
            Tab("openTabBtn").PerformClick(null);
            Assert.False(Home.Hidden);

            App.Open(picture);
            Assert.True(Home.Hidden);
            Assert.Equal(picture, Current);
            Assert.Equal(new CGSize(64, 48), App.Get<ImageDrawingView>(Editor, "imageDrawingView").ImageSize);
            Assert.False(PERImageDrawingView.sharedObject().IsModified);
            GoHome();
            // Switching through help first makes the recent tab press a real change of view.
            Tab("helpTabBtn").PerformClick(null);
            Tab("recentTabBtn").PerformClick(null);

            Assert.Equal(new NSView[] { PERRecentFileBrowserController.sharedObject().View }, Bottom.Subviews);
            // The newest entry heads the recent list.
            Assert.Equal(picture, new NSUrl(((FileBrowserModel)RecentList.Content[0]).filePath).Path);
        }

        [Fact]
        public void ChoosingARecentItemOpensItAndOneWhoseFileHasGoneIsReportedAndDropped()
        {
            string a = App.Picture(folder, "a.png"), b = App.Picture(folder, "b.png");
            App.Open(a);
            GoHome();
            App.Open(b);
            GoHome();

            Choose(RecentList, a);
            Assert.True(Home.Hidden);
            Assert.Equal(a, Current);
            // Choosing an older item moves it to the front, so the order becomes a then b.
            Assert.Equal(new[] { a, b }, RecentPaths.Take(2));

            GoHome();
            // The file is deleted after it was listed, so choosing it hits a missing file.
            File.Delete(b);
            var printed = Printed(() => Choose(RecentList, b));
            Assert.Contains("alert: The file b.png could not be opened.", printed);
            // The failed open stays on the home screen and keeps the previous picture as current.
            Assert.False(Home.Hidden);
            Assert.DoesNotContain(b, RecentPaths);
            Assert.DoesNotContain(b, StoredRecentPaths);
            Assert.Equal(a, Current);
        }

        [Fact]
        public void TheRecentListKeepsTheNewestPathsUpToItsLimitAndOutlivesARestart()
        {
            int limit = PERConstants.sharedObject().RECENT_FILES_THRESHOLD_COUNT;
            // One more picture than the limit, so the oldest must fall off.
            var pictures = Enumerable.Range(0, limit + 1).Select(i => App.Picture(folder, $"p{i}.png")).ToArray();
            foreach (var picture in pictures)
            {
                App.Open(picture);
                GoHome();
            }
            App.Open(pictures[3]);
            GoHome();

            // With a limit of 10: p0..p10 opened, newest first p10..p0, take 10 drops p0, then p3
            // moves to the front, giving p3, p10, p9 … p4, p2, p1.
            var expected = pictures.Reverse().Take(limit).Where(p => p != pictures[3]).Prepend(pictures[3]).ToArray();
            Assert.Equal(expected, RecentPaths);
            Assert.Equal(expected, StoredRecentPaths);
            // Memory, stored settings and the shown collection must all agree.
            Assert.Equal(expected, RecentList.Content.Select(m => new NSUrl(((FileBrowserModel)m).filePath).Path));
        }

        [Fact]
        public void TheRemoveButtonOfARecentItemTakesItOutOfTheListTheMenuAndTheSettings()
        {
            // A name with a space checks that paths and titles are matched as whole strings.
            var picture = App.Picture(folder, "my picture.png");
            App.Open(picture);
            GoHome();
            int index = Array.FindIndex(RecentList.Content, m => ((FileBrowserModel)m).fileName == "my picture.png");

            // The item's single button is its remove button.
            RecentList.Subviews[index].Subviews.OfType<NSButton>().Single().PerformClick(null);
            App.Idle();

            Assert.DoesNotContain(picture, RecentPaths);
            Assert.DoesNotContain(picture, StoredRecentPaths);
            Assert.DoesNotContain(RecentList.Content, m => ((FileBrowserModel)m).fileName == "my picture.png");
            Assert.Null(App.Get<NSMenu>(window, "openRecentFilesSubMenu").ItemWithTitle("my picture.png"));
            // Removing an entry must leave the file on disk.
            Assert.True(File.Exists(picture));
            Assert.False(Home.Hidden);
        }

        [Fact]
        public void TheFileBrowserListsTheFoldersPicturesOpensTheChosenOneAndRefreshes()
        {
            string a = App.Picture(folder, "a.png"), b = App.Picture(folder, "b.png");
            // A dot-file picture and a text file are added so the listing shows it skips both.
            App.Picture(folder, ".hidden.png");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");
            App.Open(a);
            Assert.Equal(folder, PathField.StringValue);
            Assert.Equal(new[] { "a.png", "b.png" }, Listed);

            Choose(Browser.View.fileCollectionView, b);
            Assert.Equal(b, Current);

            // The new file appears only after refresh, as the assertion before it holds.
            App.Picture(folder, "c.png");
            BrowserButton("folderRefreshButton").PerformClick(null);
            App.Idle();
            Assert.Equal(new[] { "a.png", "b.png", "c.png" }, Listed);
        }

        [Fact]
        public void BackForwardAndUpFollowTheVisitedFolders()
        {
            // History becomes folder, sub, folder through the browser's Open button.
            var sub = Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName;
            string a = App.Picture(folder, "a.png"), b = App.Picture(sub, "b.png");
            App.Open(a);
            OpenFromBrowser(b);
            OpenFromBrowser(a);

            BrowserButton("fileBackButton").PerformClick(null);
            App.Idle();
            Assert.Equal(sub, PathField.StringValue);
            Assert.Equal(new[] { "b.png" }, Listed);

            BrowserButton("fileForwardButton").PerformClick(null);
            App.Idle();
            Assert.Equal(folder, PathField.StringValue);
            // Forward is disabled at the end of the history.
            Assert.False(BrowserButton("fileForwardButton").Enabled);

            BrowserButton("fileBackButton").PerformClick(null);
            // Back to sub, then up to its parent. Only a.png is listed there, so the subfolder sub
            // is not part of the listing.
            BrowserButton("fileUpButton").PerformClick(null);
            App.Idle();
            Assert.Equal(folder, PathField.StringValue);
            Assert.Equal(new[] { "a.png" }, Listed);
        }

        [Fact]
        public void ATypedPathListsThatFolderAndOneThatDoesNotExistPutsBackTheCurrentFolder()
        {
            // Kept outside folder, so it needs its own cleanup in finally.
            var other = App.NewFolder();
            try
            {
                App.Open(App.Picture(folder, "a.png"));
                TypePath("/no/such/folder");
                Assert.Equal(folder, PathField.StringValue);
                Assert.Equal(new[] { "a.png" }, Listed);

                App.Picture(other, "c.png");
                TypePath(other);
                Assert.Equal(other, PathField.StringValue);
                Assert.Equal(new[] { "c.png" }, Listed);

                // The current folder is the one listed, not the one of the picture opened last.
                TypePath("/no/such/folder");
                Assert.Equal(other, PathField.StringValue);
            }
            finally
            {
                Directory.Delete(other, true);
            }
        }

        [Fact]
        public void RefreshOrUpWithATypedFolderThatDoesNotExistKeepsTheCurrentFolder()
        {
            App.Open(App.Picture(folder, "a.png"));
            foreach (var button in new[] { "folderRefreshButton", "fileUpButton" })
            {
                // The text is set without firing the field's action, so only the button reads the
                // bad path.
                PathField.StringValue = "/no/such/folder";
                BrowserButton(button).PerformClick(null);
                App.Idle();
                Assert.Equal(new[] { "a.png" }, Listed);
            }
        }

        [Fact]
        public void TheFavouriteToggleKeepsTheFolderInTheFavouritesMenuAndSettingsUntilToggledOff()
        {
            var other = App.NewFolder();
            try
            {
                App.Open(App.Picture(folder, "a.png"));
                var toggle = BrowserButton("addToFavButton");
                var menu = App.Get<NSPopUpButton>(Browser, "favoriteListButton").Menu;
                Assert.Equal(NSCellStateValue.Off, toggle.State);

                toggle.PerformClick(null);
                Assert.Equal(NSCellStateValue.On, toggle.State);
                // A fresh settings object must report the folder as a favourite once its stored
                // variables are loaded.
                var restarted = new PERSettings();
                restarted.AddPERSettingVariablesIfNotExists();
                Assert.True(restarted.isFavorite(folder));

                TypePath(other);
                // The toggle follows the listed folder, so it turns off when another folder is
                // shown.
                Assert.Equal(NSCellStateValue.Off, toggle.State);
                // The favourites menu holds one item per favourite folder, titled by its path;
                // choosing it lists that folder again.
                menu.ItemWithTitle(folder).PerformClick();
                App.Idle();
                Assert.Equal(folder, PathField.StringValue);
                Assert.Equal(NSCellStateValue.On, toggle.State);

                toggle.PerformClick(null);
                Assert.Equal(NSCellStateValue.Off, toggle.State);
                // Toggling off removes the menu item, the live setting and the stored one.
                Assert.Null(menu.ItemWithTitle(folder));
                Assert.False(PERSettings.SharedInstance.isFavorite(folder));
                restarted = new PERSettings();
                restarted.AddPERSettingVariablesIfNotExists();
                Assert.False(restarted.isFavorite(folder));
            }
            finally
            {
                Directory.Delete(other, true);
            }
        }

        [Fact]
        public void TheAppMenuReachesOpenRecentFilesAndHomepage()
        {
            var picture = App.Picture(folder, "a.png");
            // Save stays hidden until a picture is open.
            Assert.True(MenuItem("menuButtonSave").Hidden);

            NSOpenPanel.QueueAnswer(picture);
            MenuItem("menuButtonOpen").PerformClick();
            App.Idle();
            Assert.Equal(picture, Current);
            Assert.False(MenuItem("menuButtonSave").Hidden);

            MenuItem("menuButtonOpenRecent").PerformClick();
            App.Idle();
            Assert.False(Home.Hidden);
            // On the home screen the Open Recent item hides itself along with Save.
            Assert.True(MenuItem("menuButtonOpenRecent").Hidden);
            Assert.True(MenuItem("menuButtonSave").Hidden);

            Assert.Equal(1, Count(Printed(() => MenuItem("menuButtonHomePage").PerformClick()), Homepage));
        }

        [Fact]
        public void TheBrushSizeSetInTheSelectAndErasePanelComesBackAfterARestart()
        {
            App.Open(App.Picture(folder, "a.png"));
            var slider = App.Get<NSSlider>(App.Get<PERSelectEraseSubpanelViewController>(Editor, "_selectEraseSubpanelController"), "SliderBrushSize");
            var before = slider.IntValue;
            try
            {
                // 42, or 43 when the slider is already at 42, so the stored value always changes.
                slider.IntValue = before == 42 ? 43 : 42;
                // The slider's action stores its value; setting IntValue alone does not.
                slider.PerformClick(null);

                var restarted = new PERSettings();
                restarted.AddPERSettingVariablesIfNotExists();
                Assert.Equal(slider.IntValue, (int)restarted.IntForKey(restarted.BrushSliderValueKey));
            }
            finally
            {
                // The old size is put back and stored again in finally, because the setting
                // persists into later tests and runs.
                slider.IntValue = before;
                slider.PerformClick(null);
            }
        }
    }
}
