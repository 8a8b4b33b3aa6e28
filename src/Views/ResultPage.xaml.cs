/*
 * Drives a results screen that lists finished merge jobs and runs new ones through an upload,
 * merge and download pipeline, each job shown as a placeholder row built in code. AddNewFile (also
 * used by the Retry option) creates that row and calls UploadFile, which sends the inputs one by
 * one and then hands off to ConvertFile and then DownloadFile. Each stage shows progress on the
 * same row and ends by calling RefreshListView on failure or success. The job list is stored as
 * JSON in Settings.FileList, and every change to it is followed by LoadResultItemsCommand so the
 * bound list is rebuilt from that stored JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.Renderers.AdMob;
using WeltaRa.Zeta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResultPage : ContentPage
	{
		/// <summary>
		/// Yields null when the BindingContext is not a MainViewModel, and the handlers below
		/// dereference it without a check, so the page expects that view model to be bound before
		/// it appears or receives taps.
		/// </summary>
		protected MainViewModel ViewModel => BindingContext as MainViewModel;

        public ResultPage()
		{
			InitializeComponent();
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

			// The flag lives on the view model rather than the page, so the first load runs once
			// per view model even if the page appears many times or is recreated with the same
			// context.
			if (ViewModel.IsResultPageInitialized)
				return;

			ViewModel.IsResultPageInitialized = true;
			ViewModel.LoadResultItemsCommand.Execute(null);
        }

		void FileItems_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((Renderers.ListView.ListViewEx) sender).SelectedItem = null;
			// Clearing SelectedItem on the line above keeps the row from staying highlighted, so
			// the same row can be tapped again; a null item passes a null path to OpenFile.
			var fileItem = e.Item as FileItem;
			DependencyService.Get<IFileService>().OpenFile(fileItem?.Output.FilePath, true);
		}

		void Info_OnTapped(object sender, EventArgs e)
		{
			// The icon's Tag carries the Id of its row's item, which is matched against
			// ResultItems; an unknown Id passes null to ChangeCurrentFileItem.
			var id = (string)((Renderers.View.IconView)sender).Tag;
			var fileItem = ViewModel.ResultItems.FirstOrDefault(p => p.Id == id);
			ViewModel.ChangeCurrentFileItem(fileItem);

			// Sizes the drawer to 50 units per option plus a 61-unit header, e.g. 4 options gives
			// 4 * 50 + 61 = 261, and the footer is hidden by giving it zero height.
			sfNavigationDrawer.DrawerHeight = ViewModel.FileOptions.Count * 50 + 61;
            sfNavigationDrawer.DrawerHeaderHeight = 61;
            sfNavigationDrawer.DrawerFooterHeight = 0;

            // The drawer opened here lists FileOptions, and a tap on one lands in
            // FileOptions_OnItemTapped, which works on the CurrentFile chosen just above.
            DependencyService.Get<Syncfusion.SfNavigationDrawer.XForms.IToggleDrawer>().ToggleDrawer();
		}

		async void ClearAll_OnClicked(object sender, EventArgs e)
		{
		    try
		    {
		        var confirmed = await DisplayAlert("Clear all", $"Are you sure you want to delete all merged files?", "Yes", "No");
		        if (!confirmed)
		            return;

		        // Deletes every file found in the root folder, not only those listed in
		        // Settings.FileList, and awaits each deletion in turn.
		        var rootFiles = await DependencyService.Get<IFileService>().RootFolder.GetFilesAsync();
		        foreach (var rootFile in rootFiles)
		        {
		            await rootFile.DeleteAsync();
		        }

		        // The stored list is reset to an empty JSON array before reloading, so the view
		        // model sees no items; any exception in these steps is shown in an alert instead
		        // of escaping the async void handler.
		        Settings.FileList = JsonConvert.SerializeObject(new List<FileItem>());
		        ViewModel.LoadResultItemsCommand.Execute(null);
		    }
		    catch (Exception exception)
		    {
		        await DisplayAlert("Error", exception.Message, "OK");
		    }
        }

		async void FileOptions_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((Renderers.ListView.ListViewEx)sender).SelectedItem = null;
            // The drawer is toggled closed before the chosen option runs, so a Rename popup or
            // alert does not open over it.
            DependencyService.Get<Syncfusion.SfNavigationDrawer.XForms.IToggleDrawer>().ToggleDrawer();
		    var fileItem = ViewModel.CurrentFile;
            switch (((OptionItem)e.Item).Command)
			{
			    case OptionCommand.Open:
			        DependencyService.Get<IFileService>().OpenFile(fileItem?.Output.FilePath, true);
                    break;
			    case OptionCommand.Share:
			        DependencyService.Get<IFileService>().SendFile(fileItem?.Output.FilePath, false);
                    break;
			    case OptionCommand.Rename:
			        // The rename popup shares this page's view model so it can act on the same
			        // item list.
			        await PopupNavigation.PushAsync(new RenamePage(fileItem) { BindingContext = ViewModel }, true);
                    break;
			    case OptionCommand.Delete:
			    {
			        var lsFileItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.FileList);
			        // Walks the stored list from the end and removes only the first match found,
			        // so with duplicate Ids just the last such entry goes.
			        for (var i = lsFileItems.Count - 1; i >= 0; i--)
			        {
			            if (lsFileItems[i].Id != fileItem.Id)
			                continue;

			            lsFileItems.RemoveAt(i);
			            break;
			        }

			        Settings.FileList = JsonConvert.SerializeObject(lsFileItems);
			        ViewModel.LoadResultItemsCommand.Execute(null);
			        break;
			    }
			    case OptionCommand.Retry:
			    {
			        var lsFileItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.FileList);

			        // The old record is dropped and the list reloaded before the retry starts, so
			        // the row of the failed job disappears while the new placeholder row takes its
			        // place.
			        var failedItem = lsFileItems.FirstOrDefault(p => p.Id == fileItem.Id);
			        lsFileItems.Remove(failedItem);
			        Settings.FileList = JsonConvert.SerializeObject(lsFileItems);
			        ViewModel.LoadResultItemsCommand.Execute(null);

			        // Rebuilds the job from the failed one's inputs and output name and path; the
			        // expected size is the sum of the input sizes and the status starts at Init,
			        // after which AddNewFile runs the full pipeline again.
			        var newFileItem = new FileItem
			        {
			            Input = fileItem.Input,
			            Output = new Models.FileInfo
			            {
			                FileName = fileItem.Output.FileName,
			                FilePath = fileItem.Output.FilePath,
			                FileSize = fileItem.Input.Sum(p => p.FileSize),
			                Extension = ".pdf",
			                Icon = FileExtensions.DefaultIcon(".pdf")
			            },
			            FileStatus = FileStatus.Init
			        };

			        await AddNewFile(newFileItem);
			        break;
			    }
			}
		}

		public async Task AddNewFile(FileItem item)
        {
	        // Marks when the last job was started, then builds the placeholder row and starts
	        // uploading from the first input with an empty list that collects the server-side
	        // names of uploaded files.
	        Settings.LastConverted = DateTime.UtcNow;
            var newItem = CreateNewItem(item);

			var lsUploadedFiles = new List<string>();
            await UploadFile(newItem, item, 0, lsUploadedFiles);
		}

		public void AddBanner()
		{
			// The banner is only added when ads are enabled, and it is appended last in
			// stackMainLayout, below the content declared in XAML.
			if (Settings.HasAds)
			{
				var adView = new AdMobView
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.End,
					AdSize = AdSizeEx.SmartBanner,
					AdUnitId = AdmobId.AdsSmallBannerResult
                };
				stackMainLayout.Children.Add(adView);
			}
		}

        /// <summary>
        /// Builds the temporary row for a running job and puts it on top of containerNewItem.
        /// UploadFile, ConvertFile and DownloadFile find its progress bar, busy indicator and
        /// status label by fixed child indexes, so the nesting and order of children here must not
        /// change without updating those lookups.
        /// </summary>
        StackLayout CreateNewItem(FileItem fileItem)
        {
            var newItem = new StackLayout()
            {
                Padding = new Thickness(0, 0, 0, 5),
                Spacing = 0
            };

            var cell = new Frame
            {
                OutlineColor = Color.Accent,
	            Padding = 0
            };

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Spacing = 0
            };

            var outerLayoutIcon = new StackLayout
            {
                Spacing = 0,
                WidthRequest = 40,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Image()
                    {
                        // The icon is shown dimmed while the job runs; the finished job later
                        // appears through the bound list instead.
                        Source = "pdf",
                        Opacity = 0.3,
                        HeightRequest = 30,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                    }
                }
            };

            var col2 = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new Label
                    {
                        Text = fileItem.DisplayText,
	                    HeightRequest = 32,
	                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
	                    VerticalTextAlignment = TextAlignment.End,
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        LineBreakMode = LineBreakMode.TailTruncation
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 0,
                        Spacing = 0,
                        HeightRequest = 28,
                        Children =
	                    {
		                    new Label
		                    {
                                // Second line of the row: the date and the expected output size on
                                // the left, and on the right the status label that later stages
                                // rewrite with upload, merge and download progress.
                                Text = $"{fileItem.CreatedAt:MMMM dd} • {fileItem.Output.DisplayFileSize}",
			                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			                    VerticalTextAlignment = TextAlignment.Start,
                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.TailTruncation
		                    },
		                    new Label
		                    {
			                    Text = "Uploading: 0%",
                                Margin = new Thickness(0, 0, 10, 0),
			                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
			                    VerticalTextAlignment = TextAlignment.Start,
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.StartAndExpand,
                                LineBreakMode = LineBreakMode.TailTruncation
		                    },
	                    }
                    }
                }
            };

            row.Children.Add(outerLayoutIcon);
            row.Children.Add(col2);

            cell.Content = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                Margin = 0,
                Children =
                {
	                row,
                    new StackLayout
                    {
                        Padding = new Thickness(0),
                        Spacing = 0,
                        Margin = new Thickness(0, -10, 0, -6),
                        Children =
                        {
                            new Renderers.ProgressBar.ProgressBarEx
                            {
	                            // This bar is child 0 of the lower stack and the busy indicator is
	                            // child 1; the stages toggle between them by visibility, and the
	                            // negative vertical margins on their stack pull them into the
	                            // cell's edges.
	                            HorizontalOptions = LayoutOptions.FillAndExpand,
	                            VerticalOptions = LayoutOptions.End,
	                            Progress = 0,
	                            Margin = 0,
                                BarColor = ColorEx.Primary
                            },
                            new Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator
                            {
                                AnimationType = Syncfusion.SfBusyIndicator.XForms.AnimationTypes.Print,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 10,
                                WidthRequest = 100,
                                Margin = new Thickness(0, 0, 0, 6),
                                TextColor = ColorEx.Primary
                            }
                        }
                    }
                }
            };

            newItem.Children.Add(cell);

            // Inserting at index 0 puts the newest job at the top of the container.
            containerNewItem.Children.Insert(0, newItem);

            return newItem;
        }

        /// <summary>
        /// Uploads input number index, and its completion handler calls this method again with
        /// index + 1, so inputs go up strictly one after another. Names returned by the server pile
        /// up in lsUploadedFiles in input order and are handed to ConvertFile after the last one.
        /// </summary>
        async Task UploadFile(StackLayout element, FileItem fileItem, int index, List<string> lsUploadedFiles)
        {
            try
            {
	            fileItem.FileStatus = FileStatus.Uploading;
	            // Both lookups walk Frame, then its content stack, then child 1 (the progress
	            // stack), picking child 0 for the bar and child 1 for the busy indicator.
	            var progressBar = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[0] as Renderers.ProgressBar.ProgressBarEx;
                var indicator = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator;
                // Walks Frame, content stack, row (child 0), text column (child 1), lower line
                // (child 1) and takes its second label; if any widget is missing the method
                // returns without changing the row further.
                var lblProgress = (((((element.Children[0] as Frame)?.Content as StackLayout)?.Children[0] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Label;
                if (progressBar == null || lblProgress == null || indicator == null) return;

	            progressBar.IsVisible = true;
	            progressBar.Progress = 0;
                indicator.IsVisible = false;

                // A new client instance is fetched for each input, so handlers attached below
                // belong to this upload only and do not pile up across calls.
                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);
                webClient.UploadProgressChanged += (sender, args) =>
                {
                    // Turns the per-file percent into overall progress weighted by size: with
                    // inputs of 100 and 300 bytes and the second file at 50%, progress is 300 * 50
                    // / 100 + 100 = 250 bytes, and 250 * 100 / 400 gives 62%.
                    var percent = Math.Min(args.ProgressPercentage, 100);
                    var progress = fileItem.Input[index].FileSize * percent / 100;
                    for (var i = 0; i < index; i++)
                    {
                        progress += fileItem.Input[i].FileSize;
                    }

                    var totalPercent = Convert.ToInt32(progress * 100 / fileItem.Input.Sum(p => p.FileSize));
                    lblProgress.Text = $"Uploading: {Math.Min(totalPercent, 100)}%";
                    progressBar.Progress = (float)Math.Min(totalPercent, 100) / 100;
                };

	            webClient.UploadFileCompleted += async (sender, args) =>
	            {
		            // UserState carries the name the server gave the uploaded file; an empty name
		            // marks the job UploadFailed, and on the last input a good name starts the
		            // merge.
		            if (index == fileItem.Input.Length - 1)
		            {
			            lblProgress.Text = "Upload completed";
			            progressBar.Progress = 0;

			            var convertedFileName = args.UserState.ToString();
			            if (string.IsNullOrEmpty(convertedFileName))
			            {
				            fileItem.FileStatus = FileStatus.UploadFailed;
				            RefreshListView(element, fileItem);
			            }
			            else
			            {
				            lsUploadedFiles.Add(convertedFileName);
                            await ConvertFile(element, fileItem, lsUploadedFiles);
			            }
		            }
		            else
		            {
			            var convertedFileName = args.UserState.ToString();
			            if (string.IsNullOrEmpty(convertedFileName))
			            {
				            fileItem.FileStatus = FileStatus.UploadFailed;
				            RefreshListView(element, fileItem);
				            return;
			            }
			            else
			            {
				            lsUploadedFiles.Add(convertedFileName);
			            }

                        // A failed intermediate file ends the item above; only accepted files go on
                        // to the next index.
                        await UploadFile(element, fileItem, index + 1, lsUploadedFiles);
		            }
	            };

	            var device = DependencyService.Get<IDevice>();
                // The upload URL is filled with device platform, id, model and OS version, the app
                // package name and version code, and the unlimited flag, in the order the
                // UploadFileUrl format expects.
                var uploadUrl = string.Format(Constants.ServiceUrl.UploadFileUrl, Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform, Plugin.DeviceInfo.CrossDeviceInfo.Current.Id, Plugin.DeviceInfo.CrossDeviceInfo.Current.Model, Plugin.DeviceInfo.CrossDeviceInfo.Current.Version, device.PackageName, device.VersionCode, Settings.IsUnlimited);
                await webClient.UploadFile(new [] { fileItem.Input[index].FilePath }, uploadUrl);
            }
            catch (Exception exception)
            {
                // Any exception while starting this upload marks the job UploadFailed and moves it
                // from the placeholder row into the stored list.
                fileItem.FileStatus = FileStatus.UploadFailed;
                RefreshListView(element, fileItem);
            }
        }

        async Task ConvertFile(StackLayout element, FileItem fileItem, List<string> uploadedFiles)
        {
            try
            {
	            // Switches the row from the progress bar to the busy indicator, since the merge
	            // request gives no percentage.
	            fileItem.FileStatus = FileStatus.Converting;
				var progressBar = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[0] as Renderers.ProgressBar.ProgressBarEx;
                var indicator = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator;
                var lblProgress = (((((element.Children[0] as Frame)?.Content as StackLayout)?.Children[0] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Label;
                if (progressBar == null || lblProgress == null || indicator == null) return;

                progressBar.IsVisible = false;
                indicator.IsVisible = true;
                lblProgress.Text = "Merging...";

                // MergeFile receives the server names gathered during upload; an empty or null
                // result means the merge failed and the pipeline stops with ConvertFailed.
                var convertedFileName = await ViewModel.MergeFile(uploadedFiles);
                if (string.IsNullOrEmpty(convertedFileName))
                {
                    fileItem.FileStatus = FileStatus.ConvertFailed;
                    RefreshListView(element, fileItem);
                    return;
                }

                await DownloadFile(element, fileItem, convertedFileName);
            }
            catch (Exception exception)
            {
                fileItem.FileStatus = FileStatus.ConvertFailed;
                RefreshListView(element, fileItem);
            }
        }

        async Task DownloadFile(StackLayout element, FileItem fileItem, string convertedFileName)
        {
            try
            {
	            fileItem.FileStatus = FileStatus.Downloading;
	            var progressBar = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[0] as Renderers.ProgressBar.ProgressBarEx;
                var indicator = (((element.Children[0] as Frame)?.Content as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Syncfusion.SfBusyIndicator.XForms.SfBusyIndicator;
                var lblProgress = (((((element.Children[0] as Frame)?.Content as StackLayout)?.Children[0] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as StackLayout)?.Children[1] as Label;
                if (progressBar == null || lblProgress == null || indicator == null) return;

                progressBar.IsVisible = true;
	            progressBar.Progress = 0;
                indicator.IsVisible = false;
                lblProgress.Text = "Downloading: 0%";

                // A fresh client again, so the download handlers below belong to this job only.
                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);
                webClient.DownloadProgressChanged += (sender, args) =>
	            {
		            lblProgress.Text = $"Downloading: {Convert.ToInt32(Math.Min(args.Percentage, 100))}%";
		            // Percent is capped at 100 before scaling, so the bar never goes past full.
		            progressBar.Progress = Math.Min(args.Percentage, 100) / 100;
	            };

	            webClient.DownloadFileCompleted += async (sender, args) =>
	            {
		            lblProgress.Text = "Download completed";
		            progressBar.Progress = 0;
                    // An empty payload counts as a failed download; otherwise the bytes are
                    // written to the output path in the root folder and the recorded size becomes
                    // the actual byte count.
                    if (args.DataArray.Length != 0)
		            {
                        var outputFile = await DependencyService.Get<IFileService>().RootFolder.GetFileAsync(fileItem.Output.FilePath);
                        using (var stream = await outputFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
				            stream.Write(args.DataArray, 0, args.DataArray.Length);

                        fileItem.FileStatus = FileStatus.Done;
                        fileItem.Output.FileSize = args.DataArray.Length;
                        RefreshListView(element, fileItem);

                        // After a successful job the rating popup and the interstitial ad are
                        // mutually exclusive; showing the popup also resets the open counter and
                        // stamps the time so the three-day and three-open wait starts over.
                        if (ShouldShowRateApp())
						{
							Settings.LastShowRateApp = DateTime.UtcNow;
							Settings.AppOpenCount = 0;
		                    await PopupNavigation.PushAsync(new RateAppPage(), true);
						}
						else if (Settings.HasAds)
						{
							DependencyService.Get<IAdMobInterstitial>().Show();
                        }
	                }
	                else
	                {
			            fileItem.FileStatus = FileStatus.DownloadFailed;
                        RefreshListView(element, fileItem);
		            }
	            };
	            // The server name returned by the merge is put into the download URL format.
	            await webClient.DownloadFile(string.Format(Constants.ServiceUrl.DownloadFileUrl, convertedFileName));
            }
            catch (Exception exception)
            {
                fileItem.FileStatus = FileStatus.DownloadFailed;
                RefreshListView(element, fileItem);
            }
        }

        /// <summary>
        /// Ends a job's time as a placeholder row: the item is written to the front of the stored
        /// list and its row removed only when no stored item has the same Id; the bound list is
        /// reloaded either way.
        /// </summary>
        void RefreshListView(StackLayout element, FileItem fileItem)
        {
	        var lsFileItem = JsonConvert.DeserializeObject<List<FileItem>>(Settings.FileList);

	        if (lsFileItem.All(p => p.Id != fileItem.Id))
            {
				lsFileItem.Insert(0, fileItem);
	            Settings.FileList = JsonConvert.SerializeObject(lsFileItem);

				containerNewItem.Children.Remove(element);
            }

	        ViewModel.LoadResultItemsCommand.Execute(null);
        }

		/// <summary>
		/// True when rating is allowed and the popup has never been shown, or when more than three
		/// days have passed since it was last shown and the app has been opened at least three
		/// times since; e.g. a popup shown four days ago with two opens since yields false.
		/// </summary>
		bool ShouldShowRateApp()
		{
			if (Settings.CanShowRateApp)
			{
				if (Settings.LastShowRateApp == DateTime.MinValue)
					return true;

				if (DateTime.UtcNow - Settings.LastShowRateApp.ToUniversalTime() > TimeSpan.FromDays(3) &&
				    Settings.AppOpenCount >= 3)
					return true;
			}

			return false;
		}
    }
}
