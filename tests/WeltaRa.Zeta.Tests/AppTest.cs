using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Host;
using MergeService;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using Plugin.FilePicker;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Rg.Plugins.Popup.Services;
using WeltaRa.Zeta.IAP;
using WeltaRa.Zeta.ViewModels;
using WeltaRa.Zeta.Views;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeltaRa.Zeta.Tests
{
    /// <summary>
    /// Each test starts as a freshly installed app would: an empty data folder of its own, no popup
    /// open, a store that answers unpaid. The merge service runs on 127.0.0.1 for the whole run and
    /// the app reaches it through the HTTP proxy setting.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected static readonly string Store = Path.Combine(Path.GetTempPath(), "zeta-tests", "store-" + Guid.NewGuid().ToString("N"));
        static readonly Lazy<string> Service = new Lazy<string>(() =>
        {
            var app = MergeServiceHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--store", Store });
            app.StartAsync().GetAwaiter().GetResult();
            return app.Urls.First();
        });

        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "zeta-tests", Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            HttpClient.DefaultProxy = new WebProxy(Service.Value);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Directory.CreateDirectory(DataFolder);
            CloseAllPopups();
            CrossInAppBilling.ResetStore();
            IAPHelper.PurchasedProducts = new List<InAppBillingPurchase>();
            IAPHelper.RemoveAds = new InAppBillingProduct();
            IAPHelper.UnlimitedConversion = new InAppBillingProduct();
            lock (Phone.Printed)
                Phone.Printed.Clear();
        }

        public void Dispose()
        {
            CrossFilePicker.AskPath = null;
            Directory.Delete(DataFolder, true);
        }

        static void CloseAllPopups()
        {
            while (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
        }

        /// <summary>Starts the app again, as after the phone ended it: no popup is left open.</summary>
        protected static Phone Restart()
        {
            CloseAllPopups();
            return new Phone();
        }

        protected static string[] Printed()
        {
            lock (Phone.Printed)
                return Phone.Printed.ToArray();
        }

        protected static StartPage Start(Phone phone) => (StartPage)((NavigationPage)((MasterDetailPage)phone.App.MainPage).Detail).CurrentPage;

        protected static MainViewModel Selection(Phone phone) => (MainViewModel)Start(phone).Children[0].BindingContext;

        protected static MainViewModel Results(Phone phone) => (MainViewModel)Start(phone).Children[1].BindingContext;

        /// <summary>The number the screen gives the thing whose text holds the given text.</summary>
        protected static int NumberOf(Phone phone, string text)
        {
            var match = Regex.Matches(phone.Screen(), @"\[(\d+)\] ([^\[\r\n]*)").Last(m => m.Groups[2].Value.Contains(text));
            return int.Parse(match.Groups[1].Value);
        }

        protected static void Tap(Phone phone, string text) => phone.Do($"tap {NumberOf(phone, text)}");

        /// <summary>Taps Add and answers the file picker with the path.</summary>
        protected static void Add(Phone phone, string path)
        {
            CrossFilePicker.AskPath = () => path;
            Tap(phone, "Add");
        }

        protected static void WaitUntil(Phone phone, Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                phone.Loop.RunFor(TimeSpan.FromMilliseconds(100));
            Assert.True(done());
        }

        /// <summary>A PDF with one page for each width given, so a merge's page order can be read back.</summary>
        protected string Pdf(string name, params double[] widths)
        {
            var document = new PdfDocument();
            foreach (var width in widths)
                document.AddPage().Width = width;
            var path = Path.Combine(DataFolder, name);
            document.Save(path);
            return path;
        }

        protected static double[] PageWidths(string path)
        {
            using (var document = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                return document.Pages.Cast<PdfPage>().Select(page => page.Width.Point).ToArray();
        }
    }
}
