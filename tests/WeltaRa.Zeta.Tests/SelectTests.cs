/*
 * Covers the Select tab: the side menu's All Files and store entries, adding files through the
 * picker, reordering with move, removing with swipes, and the rule that a send needs at least two
 * files. Files are picked by setting the picker's answer before tapping Add. The screen numbers
 * that NumberOf finds are passed to the phone's move and swipe commands.
 */
using System.IO;
using System.Linq;
using Host;
using Xamarin.Forms;
using Xunit;

namespace WeltaRa.Zeta.Tests
{
    public class SelectTests : AppTest
    {
        [Fact]
        public void AllFilesFromTheMenuShowsAFreshStartPageWithoutError()
        {
            var phone = new Phone();
            var first = Start(phone);

            phone.Do("menu");
            Tap(phone, "All Files");

            // All Files builds a new StartPage instead of reusing the current one.
            Assert.NotSame(first, Start(phone));
            Assert.True(((ViewModels.MainViewModel)Start(phone).BindingContext).IsInitialized);
            Assert.Contains("to add files for merging.", phone.Screen());
            // No printed line may start with "error".
            Assert.DoesNotContain(Printed(), line => line.StartsWith("error"));
        }

        [Fact]
        public void MenuOpensThePublisherAndStoreAddresses()
        {
            var phone = new Phone();

            phone.Do("menu");
            Tap(phone, "Explore apps");
            phone.Do("menu");
            Tap(phone, "Rate us");

            // The two entries open the publisher page and then the app page, in the order they
            // were tapped.
            Assert.Equal(new[] { "open: https://play.google.com/store/apps/developer?id=Weltara Inc.", "open: https://play.google.com/store/apps/details?id=WeltaRa.Zeta" },
                Printed().Where(line => line.StartsWith("open")));
        }

        [Fact]
        public void AddTakesPdfFilesAndRefusesOtherExtensions()
        {
            var phone = new Phone();
            var text = Path.Combine(DataFolder, "notes.txt");
            File.WriteAllText(text, "text");

            Add(phone, Pdf("a.pdf", 300));
            Add(phone, text);
            // An empty answer adds nothing.
            Add(phone, "");

            Assert.Equal(new[] { "a.pdf" }, Selection(phone).MergeItems.Select(item => item.FileName));
            Assert.Contains("a.pdf", phone.Screen());
            // The .txt file is refused with a toast, and only a.pdf remains.
            Assert.Contains("toast: INFO: You must select a PDF (.pdf) file", Printed());
        }

        [Fact]
        public void MoveReordersTheFilesToMerge()
        {
            var phone = new Phone();
            Add(phone, Pdf("a.pdf", 300));
            Add(phone, Pdf("b.pdf", 400));

            // Moving b onto a's number puts b in a's place, and a moves down.
            phone.Do($"move {NumberOf(phone, "b.pdf")} {NumberOf(phone, "a.pdf")}");

            Assert.Equal(new[] { "b.pdf", "a.pdf" }, Selection(phone).MergeItems.Select(item => item.FileName));
        }

        [Fact]
        public void SwipeOfAHundredEitherWayRemovesTheFileAndAShorterOneKeepsIt()
        {
            var phone = new Phone();
            Add(phone, Pdf("a.pdf", 300));
            Add(phone, Pdf("b.pdf", 400));

            // 99 is short of the 100 needed, so a stays. Then -100 removes it, which shows a swipe
            // either way counts.
            phone.Do($"swipe {NumberOf(phone, "a.pdf")} 99");
            phone.Do($"swipe {NumberOf(phone, "a.pdf")} -100");

            Assert.Equal(new[] { "b.pdf" }, Selection(phone).MergeItems.Select(item => item.FileName));
        }

        [Fact]
        public void SendWithOneFileStaysOnSelect()
        {
            var phone = new Phone();
            Add(phone, Pdf("a.pdf", 300));

            Tap(phone, "ic_send_white_24dp");

            Assert.Contains("toast: INFO: You need select at least 2 files", Printed());
            // With too few files the send does not switch to the Result tab.
            Assert.Same(Start(phone).Children[0], Start(phone).CurrentPage);
            Assert.Single(Selection(phone).MergeItems);
        }
    }
}
