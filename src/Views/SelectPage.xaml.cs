/*
 * Code-behind for a page where the user picks PDF files into a merge list held on the shared
 * MainViewModel, removes them by swiping, and sends the list on as one merge job. Adding files is
 * gated: without the unlimited option, and within two hours of the last conversion, a purchase
 * popup opens instead of the picker. A Purchased message, subscribed in the constructor, runs the
 * picker again. Processing needs at least two files. It then switches the parent StartPage to its
 * second tab, creates the output file, clears the list and hands the job to the ResultPage.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FormsToolkit;
using Plugin.FilePicker;
using PCLStorage;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.AdMob;
using WeltaRa.Zeta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using FileInfo = WeltaRa.Zeta.Models.FileInfo;
using FileExtensions = WeltaRa.Zeta.Helpers.FileExtensions;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPage : ContentPage
    {
        /// <summary>
        /// Null unless BindingContext is a MainViewModel; most members below assume it has been set
        /// before they run.
        /// </summary>
        protected MainViewModel ViewModel => BindingContext as MainViewModel;

        public SelectPage()
        {
            InitializeComponent();
            
            fabProcess.Clicked += async(o, e) => await MergeProcessClicked(o, e);

            // Dropping any earlier Purchased subscription before adding this one keeps a rebuilt
            // page from stacking handlers that would each open the picker.
            MessagingService.Current.Unsubscribe(Constants.MessageKeys.Purchased);

            MessagingService.Current.Subscribe(Constants.MessageKeys.Purchased, async service =>
            {
                await PerformAddButton();
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag lives on the shared view model, so the list is cleared only on the first
            // appearance, not on later returns to this tab.
            if (ViewModel.IsMergePageInitialized)
                return;

            ViewModel.IsMergePageInitialized = true;
            ViewModel.ClearMergeFiles();
        }
        private async void AddItem_OnClicked(object o, EventArgs eventArgs)
        {
            try
            {
                if (!CanPerformConvert())
                {
                    // The popup gets the same view model, so a purchase made there acts on this
                    // page's state.
                    await PopupNavigation.PushAsync(new ConfirmPurchase() { BindingContext = ViewModel });
                    return;
                }

                await PerformAddButton();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        private void RadListView_OnItemSwipeStarting(object sender, ItemSwipeStartingEventArgs e)
        {
            var page = Parent as StartPage;
            // Swipe paging on the parent tabs stays off while an item is swiped, so the gesture
            // does not also turn the tab; completion turns it back on.
            page?.On<Android>().DisableSwipePaging();
        }

        private void RadListView_OnItemSwipeCompleted(object sender, ItemSwipeCompletedEventArgs e)
        {
            var page = Parent as StartPage;
            page?.On<Android>().EnableSwipePaging();

            (sender as RadListView)?.EndItemSwipe();
            // A swipe between -100 and 100 only snaps back; an offset of -150 or 150 removes the
            // swiped item.
            if (e.Offset < 100 && e.Offset > -100)
                return;

            ViewModel.RemoveMergeFile(e.Item as FileInfo);
        }


        private async Task MergeProcessClicked(object o, EventArgs e)
        {
            var tabbedPage = Parent as StartPage;
            if (tabbedPage == null)
                return;

            if (ViewModel.MergeItems.Count < 2)
            {
                "You need select at least 2 files".ToToast(ToastNotificationType.Info);
                return;
            }

            // The second child is expected to be the ResultPage that is cast below.
            tabbedPage.CurrentPage = tabbedPage.Children[1];

            await Task.Delay(500);

            // GenerateUniqueName gives the new file another name if one with this name already
            // exists.
            var pdfFile = await DependencyService.Get<IFileService>().RootFolder.CreateFileAsync("Merged File.pdf", CreationCollisionOption.GenerateUniqueName);

            // The output size is the sum of the input sizes, set before any merging: inputs of
            // 120000 and 80000 bytes give 200000.
            var mergeFile = new FileItem
            {
                Input = ViewModel.MergeItems.ToArray(),
                Output = new FileInfo
                {
                    FileName = pdfFile.Name,
                    FilePath = pdfFile.Path,
                    FileSize = ViewModel.MergeItems.Sum(p => p.FileSize),
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            // ToArray above copied the inputs, so clearing the list leaves the job's inputs
            // intact.
            ViewModel.ClearMergeFiles();

            var resultPage = tabbedPage.Children[1] as ResultPage;
            if (resultPage != null)
                await resultPage.AddNewFile(mergeFile);
        }

        public void AddBanner()
        {
            if (Settings.HasAds)
            {
                var add = new AdMobView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    AdSize = AdSizeEx.SmartBanner,
                    AdUnitId = AdmobId.AdsSmallBannerSelect
                };
                // Each call appends another banner when ads are on.
                stackMainLayout.Children.Add(add);
            }
        }

        private bool CanPerformConvert()
        {
            if (Settings.IsUnlimited)
                return true;
            // Both times are compared in UTC. With a last conversion at 10:00 UTC, a check at
            // 11:59 returns false and one at 12:01 returns true; exactly two hours still fails.
            if (DateTime.Now.ToUniversalTime() - Settings.LastConverted.ToUniversalTime() > TimeSpan.FromHours(2))
                return true;
            return false;
        }

        private async Task PerformAddButton()
        {
            var file = await CrossFilePicker.Current.PickFile(new[] { "application/pdf" });
            // A null result ends the method with no change to the list.
            if (file == null)
                return;


            // The extension check runs on top of the MIME filter, since the picked path may still
            // end in another extension.
            if (!FileExtensions.IsPdf(Path.GetExtension(file.FilePath)))
            {
                "You must select a PDF (.pdf) file".ToToast(ToastNotificationType.Info);
                return;
            }

            // FileSize is the length of the picked file's data in bytes.
            var mergeFile = new FileInfo()
            {
                Icon = "pdf",
                FileName = file.FileName,
                FilePath = file.FilePath,
                Extension = ".pdf",
                FileSize = file.DataArray.Length
            };

            ViewModel.AddMergeFile(mergeFile);
        }
    }
}
