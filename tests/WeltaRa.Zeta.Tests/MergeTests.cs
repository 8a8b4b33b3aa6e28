/*
 * Drives a merge from end to end: files are picked through the file picker, sent with the send
 * icon, and each test waits until a new item shows up in the Result tab's list. Every input page
 * gets its own width, so the page widths of the merged file show the order its pages came in.
 * Progress texts are caught by hooking the labels of in-flight rows as those rows are added, so
 * RecordProgress must be called before the send. Other tests cover the rating popup after the
 * first merge, the interstitial on later merges, and failed uploads with retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Rg.Plugins.Popup.Services;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Views;
using Xamarin.Forms;
using Xunit;

namespace WeltaRa.Zeta.Tests
{
    public class MergeTests : AppTest
    {
        /// <summary>Adds the files, sends them and waits until the merge has ended one way or the other.</summary>
        static FileItem Merge(Phone phone, params string[] paths)
        {
            // Each Add sets the picker's answer before it taps Add, so the paths are picked one at
            // a time. With no paths, only the send runs, on whatever files are already selected.
            foreach (var path in paths)
                Add(phone, path);
            // The count is taken before the send, so the wait below ends on a new item and not on
            // results left by an earlier merge in the same test.
            var before = Results(phone).ResultItems.Count;
            Tap(phone, "ic_send_white_24dp");
            // WaitUntil gives up after 200 rounds of 100 ms, about 20 seconds. A failed merge also
            // adds an item, so the wait ends either way.
            WaitUntil(phone, () => Results(phone).ResultItems.Count > before);
            // The first item is returned, which relies on a new result being placed at the head of
            // the list.
            return Results(phone).ResultItems.First();
        }

        /// <summary>Every text the in-flight rows of the Result tab show.</summary>
        static List<string> RecordProgress(Phone phone)
        {
            // Texts are added in the order the labels change, so the sequence of progress states
            // can be checked.
            var texts = new List<string>();
            var rows = Start(phone).Children[1].FindByName<StackLayout>("containerNewItem");
            // Only rows added after this call are watched, which is why the caller records before
            // tapping send.
            rows.ChildAdded += (s, e) =>
            {
                // Labels are hooked once, when their row is added. A label put into a row later is
                // not watched.
                foreach (var label in Descendants(e.Element).OfType<Label>())
                    label.PropertyChanged += (o, a) => { if (a.PropertyName == nameof(Label.Text)) texts.Add(label.Text); };
            };
            return texts;
        }

        /// <summary>
        /// Walks the logical tree depth first, placing each child before its own children.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        [Fact]
        public void TwoFilesMergeIntoOnePdfWithTheirPagesInTheChosenOrder()
        {
            var phone = new Phone();
            Add(phone, Pdf("a.pdf", 300, 310));
            Add(phone, Pdf("b.pdf", 400));
            // The move takes b's screen number and then a's, which puts b ahead of a.
            phone.Do($"move {NumberOf(phone, "b.pdf")} {NumberOf(phone, "a.pdf")}");
            var progress = RecordProgress(phone);

            var merged = Merge(phone);

            Assert.Equal(FileStatus.Done, merged.FileStatus);
            // When a merge starts, the tabbed StartPage switches to its Result tab.
            Assert.Same(Start(phone).Children[1], Start(phone).CurrentPage);
            Assert.Contains(progress, text => text.StartsWith("Uploading: "));
            Assert.Contains("Merging...", progress);
            Assert.Contains(progress, text => text.StartsWith("Downloading: "));
            Assert.Equal("Merged File.pdf", Path.GetFileName(merged.Output.FilePath));
            // a.pdf has pages of 300 and 310 and b.pdf one of 400. With b moved first, the merged
            // widths are 400, 300, 310.
            Assert.Equal(new[] { 400.0, 300, 310 }, PageWidths(merged.Output.FilePath));

            // A new Phone starts the app again, so the result must come back from what was saved.
            phone = Restart();
            Tap(phone, "Result");
            // The row shows the name, the creation date as month and day, and the size, joined by
            // a bullet.
            Assert.Contains($"Merged File.pdf {merged.CreatedAt:MMMM dd} • {merged.Output.DisplayFileSize}", phone.Screen());
        }

        [Fact]
        public void FirstMergeAsksForARatingAndLaterMergesShowTheInterstitial()
        {
            var phone = new Phone();
            Merge(phone, Pdf("a.pdf", 300), Pdf("b.pdf", 400));
            // The first merge opens exactly one popup, the rating page.
            Assert.IsType<RateAppPage>(PopupNavigation.PopupStack.Single());

            Tap(phone, "Rate");
            Assert.Empty(PopupNavigation.PopupStack);
            Assert.False(Settings.CanShowRateApp);
            // Rate closes the popup, opens the app's store page and turns off further rating
            // prompts.
            Assert.Contains("open: https://play.google.com/store/apps/details?id=WeltaRa.Zeta", Printed());

            // LastConverted is set far in the past so the wait between merges does not stop the
            // next Add with the purchase offer.
            Settings.LastConverted = DateTime.MinValue;
            // Goes back to the Select tab so new files can be added.
            Tap(phone, "Select");
            Merge(phone, Pdf("c.pdf", 300), Pdf("d.pdf", 400));
            Assert.Empty(PopupNavigation.PopupStack);
            // The second merge shows the interstitial instead of a popup.
            Assert.Contains("ad: interstitial ca-app-pub-0000000000000000/0000000000 shown", Printed());
        }

        [Fact]
        public void AFileRefusedBeforeTheLastEndsTheItemWithoutAMerge()
        {
            var phone = new Phone();
            var notPdf = Path.Combine(DataFolder, "broken.pdf");
            // The name ends in .pdf, so Add accepts it, but its content is not a PDF, and here it
            // is the first file uploaded.
            File.WriteAllText(notPdf, "not a PDF");

            var failed = Merge(phone, notPdf, Pdf("a.pdf", 300));
            // Extra loop time lets any later step, such as a second upload or a popup, happen if
            // it were going to.
            phone.Loop.RunFor(TimeSpan.FromSeconds(2));

            Assert.Equal(FileStatus.UploadFailed, failed.FileStatus);
            // The output file exists but is empty, since no merged bytes were written.
            Assert.Empty(File.ReadAllBytes(failed.Output.FilePath));
            Assert.Empty(PopupNavigation.PopupStack);
        }

        [Fact]
        public void ARefusedUploadFailsAndRetryMergesTheSameInputsIntoTheSameFile()
        {
            var phone = new Phone();
            var notPdf = Path.Combine(DataFolder, "broken.pdf");
            File.WriteAllText(notPdf, "not a PDF");

            // This time the bad file is the last input.
            var failed = Merge(phone, Pdf("a.pdf", 300), notPdf);
            Assert.Equal(FileStatus.UploadFailed, failed.FileStatus);
            Assert.Contains("Merged File.pdf Upload failed", phone.Screen());

            // Rewrites broken.pdf at the same path as a real one-page PDF of width 500, so the
            // retry reads new content from the saved input path.
            Pdf("broken.pdf", 500);
            // The info icon opens the options for the failed item.
            Tap(phone, "ic_info_outline_black_24dp");
            Tap(phone, "Retry");
            // The wait is on the status reaching Done, because the retry reuses the failed item
            // instead of adding another.
            WaitUntil(phone, () => Results(phone).ResultItems.Any(item => item.FileStatus == FileStatus.Done));

            var done = Results(phone).ResultItems.Single();
            Assert.Equal(failed.Output.FilePath, done.Output.FilePath);
            // Inputs keep their order: a.pdf at 300, then the rewritten file at 500.
            Assert.Equal(new[] { 300.0, 500 }, PageWidths(done.Output.FilePath));
        }
    }
}
