/*
 * Tests the Result tab's saved list: the detail text for each status, the options each status
 * offers, and open, share, rename, delete and clear all. Results are seeded by writing files to
 * the app's local storage and storing their JSON list in Settings.FileList before the Result tab
 * is opened, since opening the tab loads them. ShowResults also asserts that every change to the
 * list happens on the UI loop.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.ViewModels;
using WeltaRa.Zeta.Views;
using Xunit;

namespace WeltaRa.Zeta.Tests
{
    public class ResultTests : AppTest
    {
        /// <summary>A saved result for a file in the app's folder, as a merge leaves it.</summary>
        static FileItem Saved(string name, FileStatus status)
        {
            // The file goes into the app's own storage folder, the one Clear all empties.
            var path = Path.Combine(FileSystem.Current.LocalStorage.Path, name);
            // Four bytes match FileSize 4, which the detail shows as "4 B".
            File.WriteAllText(path, "%PDF");
            var input = new Models.FileInfo { FileName = "a.pdf", FilePath = path, FileSize = 4 };
            return new FileItem { Input = new[] { input }, Output = new Models.FileInfo { FileName = name, FilePath = path, FileSize = 4, Extension = ".pdf" }, FileStatus = status };
        }

        /// <summary>Starts the app, saves the results and opens the Result tab, which loads them on the UI thread.</summary>
        static Phone ShowResults(params FileItem[] items)
        {
            var phone = new Phone();
            // The flag is set if any change to the list runs off the loop, and once set it stays
            // true because of the |=.
            var offTheUiThread = false;
            Results(phone).ResultItems.CollectionChanged += (s, e) => offTheUiThread |= !phone.Loop.OnLoop;
            // The list is saved after the app starts but before the tab is opened, so the tab's
            // load reads it.
            Settings.FileList = JsonConvert.SerializeObject(items.ToList());
            Tap(phone, "Result");
            WaitUntil(phone, () => Results(phone).ResultItems.Count == items.Length);
            Assert.False(offTheUiThread);
            return phone;
        }

        [Fact]
        public void StatusTextsAndOptionsFollowTheFileStatus()
        {
            // Starts the app first. The phone itself is not used afterwards.
            new Phone();
            var done = Saved("Merged File.pdf", FileStatus.Done);
            var gone = Saved("Gone.pdf", FileStatus.Done);
            // Deleting the output turns the detail of a Done item into "File not found".
            File.Delete(gone.Output.FilePath);
            var viewModel = new MainViewModel();

            Assert.Equal($"{done.CreatedAt:MMMM dd} • 4 B", done.DisplayDetail);
            Assert.Equal("File not found", gone.DisplayDetail);
            Assert.Equal("Upload failed", new FileItem { FileStatus = FileStatus.UploadFailed }.DisplayDetail);
            Assert.Equal("Convert failed", new FileItem { FileStatus = FileStatus.ConvertFailed }.DisplayDetail);
            Assert.Equal("Download failed", new FileItem { FileStatus = FileStatus.DownloadFailed }.DisplayDetail);
            // An item still in Init is shown as canceled.
            Assert.Equal("Convert canceled", new FileItem { FileStatus = FileStatus.Init }.DisplayDetail);

            viewModel.ChangeCurrentFileItem(done);
            Assert.Equal(new[] { "Open", "Share", "Rename", "Delete" }, viewModel.FileOptions.Select(option => option.Title));
            viewModel.ChangeCurrentFileItem(new FileItem { FileStatus = FileStatus.ConvertFailed });
            // A failed item offers only Retry and Delete, against four options for a Done item.
            Assert.Equal(new[] { "Retry", "Delete" }, viewModel.FileOptions.Select(option => option.Title));
        }

        [Fact]
        public void OpenAndShareHandTheFileToThePhone()
        {
            var item = Saved("Merged File.pdf", FileStatus.Done);
            var phone = ShowResults(item);
            var uri = new System.Uri(item.Output.FilePath);

            // Tapping the row opens the file. The info icon then opens the drawer, where Share
            // hands over the same file.
            Tap(phone, "Merged File.pdf");
            Tap(phone, "ic_info_outline_black_24dp");
            Assert.Contains("-- drawer --", phone.Screen());
            Tap(phone, "Share");

            // Both actions print the same file URI, once each.
            Assert.Equal(new[] { $"open: {uri}", $"open: {uri}" }, Printed().Where(line => line.StartsWith("open")));
            Assert.DoesNotContain("-- drawer --", phone.Screen());
        }

        [Fact]
        public void RenameRefusesEmptyInvalidTakenAndMissingNamesAndMovesTheFile()
        {
            var item = Saved("Merged File.pdf", FileStatus.Done);
            Saved("Taken.pdf", FileStatus.Done);
            var phone = ShowResults(item);
            Tap(phone, "ic_info_outline_black_24dp");
            Tap(phone, "Rename");
            // The entry shows the name without its extension.
            Assert.Contains("entry: Merged File", phone.Screen());

            // Nothing follows the number, so the name is empty. OK then keeps the dialog open and
            // shows no toast.
            phone.Do($"type {NumberOf(phone, "entry")} ");
            Tap(phone, "OK");
            Assert.Single(PopupNavigation.PopupStack);

            // Taken.pdf was saved in the same folder, so this name collides with it.
            phone.Do($"type {NumberOf(phone, "entry")} Taken");
            Tap(phone, "OK");
            Assert.Contains("toast: INFO: Filename already exists.", Printed());

            // A name containing a slash is refused, and the file stays where it was.
            phone.Do($"type {NumberOf(phone, "entry")} Sub/Renamed");
            Tap(phone, "OK");
            Assert.Contains("toast: INFO: Invalid filename.", Printed());
            Assert.True(File.Exists(item.Output.FilePath));

            // Moving the file away makes the rename find nothing. It is moved back below.
            File.Move(item.Output.FilePath, item.Output.FilePath + ".away");
            phone.Do($"type {NumberOf(phone, "entry")} Renamed");
            Tap(phone, "OK");
            Assert.Contains("toast: INFO: File not found", Printed());

            File.Move(item.Output.FilePath + ".away", item.Output.FilePath);
            // The entry still holds "Renamed", so tapping OK alone tries again.
            Tap(phone, "OK");
            var renamed = Path.Combine(FileSystem.Current.LocalStorage.Path, "Renamed.pdf");
            Assert.Empty(PopupNavigation.PopupStack);
            Assert.True(File.Exists(renamed));
            Assert.False(File.Exists(item.Output.FilePath));
            Assert.Equal(renamed, Results(phone).ResultItems.Single().Output.FilePath);
            Assert.Contains("Renamed.pdf", phone.Screen());
        }

        [Fact]
        public void DeleteRemovesTheEntryAndLeavesTheFile()
        {
            var first = Saved("First.pdf", FileStatus.Done);
            var second = Saved("Second.pdf", FileStatus.UploadFailed);
            var phone = ShowResults(first, second);

            // NumberOf takes the last match on screen, so this taps the info icon of the second
            // row, Second.pdf.
            phone.Do($"tap {NumberOf(phone, "ic_info_outline_black_24dp")}");
            Tap(phone, "Delete");

            Assert.Equal(new[] { "First.pdf" }, Results(phone).ResultItems.Select(item => item.DisplayText));
            // Delete drops only the list entry. The file stays on disk.
            Assert.True(File.Exists(second.Output.FilePath));
        }

        [Fact]
        public void ClearAllAsksAndThenDeletesEveryFileInTheAppFolder()
        {
            var phone = ShowResults(Saved("First.pdf", FileStatus.Done), Saved("Second.pdf", FileStatus.Done));
            // This file is on disk but not in the list, which shows that Clear all empties the
            // whole folder.
            Saved("Unlisted.pdf", FileStatus.Done);

            Tap(phone, "Clear all");
            // No keeps both entries and all three files.
            Tap(phone, "No");
            Assert.Equal(2, Results(phone).ResultItems.Count);
            Assert.Equal(3, Directory.GetFiles(FileSystem.Current.LocalStorage.Path).Length);

            Tap(phone, "Clear all");
            Tap(phone, "Yes");
            Assert.Empty(Results(phone).ResultItems);
            Assert.Empty(Directory.GetFiles(FileSystem.Current.LocalStorage.Path));
        }
    }
}
