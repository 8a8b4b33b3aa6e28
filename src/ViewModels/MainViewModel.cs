/*
 * Holds the state of the main tabs: the files picked for merging, the result files read from
 * settings, and the bottom-sheet options for the selected file. The merge list changes only
 * through AddMergeFile, RemoveMergeFile and ClearMergeFiles, and each of them raises IsMergeEmpty
 * so bound controls refresh. Selecting a file with ChangeCurrentFileItem rebuilds FileOptions
 * according to that file's status. Merge and purchase requests are passed to the microservice,
 * which returns a string reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmHelpers;
using Newtonsoft.Json;
using WeltaRa.Zeta.Helpers;
using Xamarin.Forms;
using WeltaRa.Zeta.Models;

namespace WeltaRa.Zeta.ViewModels
{
    public class MainViewModel : BaseNavigationViewModel
    {
        #region Merge Page

        public ObservableRangeCollection<FileInfo> MergeItems { get; } = new ObservableRangeCollection<FileInfo>();

        public bool IsMergePageInitialized { get; set; }

        #endregion

        #region Result

        public ObservableRangeCollection<FileItem> ResultItems { get; } = new ObservableRangeCollection<FileItem>();
        /// <summary>
        /// This value is computed from MergeItems and raises no change event itself, so each merge
        /// method below raises it after changing the list.
        /// </summary>
        public bool IsMergeEmpty => MergeItems.Count <= 0;
        public bool IsResultPageInitialized { get; set; }

        public Command LoadResultItemsCommand { get; set; }

        #endregion

        #region Bottom Sheet

        public FileItem CurrentFile { get; set; }

        public ObservableRangeCollection<OptionItem> FileOptions { get; } = new ObservableRangeCollection<OptionItem>();

        public Command LoadOptionItemsCommand { get; set; }

        #endregion

        public MainViewModel()
        {
            // The second lambda allows the command to run only while IsBusy is false.
            LoadResultItemsCommand = new Command(async () => await ExecuteLoadResultItemsCommand(), () => { return !IsBusy; });
            LoadOptionItemsCommand = new Command(ExecuteLoadOptionItemsCommand);
        }

        #region Merge Methods

        public void AddMergeFile(FileInfo model)
        {
            MergeItems.Add(model);

            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        public void RemoveMergeFile(FileInfo model)
        {
            // Matching is by Id rather than by reference, so a different instance with the same Id
            // removes the stored item, and only the first match is removed.
            MergeItems.Remove(MergeItems.FirstOrDefault(p => p.Id == model.Id));

            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        public void ClearMergeFiles()
        {
            MergeItems.Clear();

            OnPropertyChanged(nameof(IsMergeEmpty));
        }

        #endregion

        /// <summary>
        /// CurrentFile is a plain auto-property, so its change is raised here by hand before the
        /// options are rebuilt for the new file.
        /// </summary>
        public void ChangeCurrentFileItem(FileItem fileItem)
        {
            CurrentFile = fileItem;

            OnPropertyChanged(nameof(CurrentFile));

            ExecuteLoadOptionItemsCommand();
        }

        public async Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false)
        {
            var data = await _microService.InsertPurchase(platform, deviceId, model, version, appName, appVersion, item, status);

            return data;
        }

        /// <summary>
        /// Passes the list of file entries to the microservice's merge call and returns its string
        /// reply as it is.
        /// </summary>
        public async Task<string> MergeFile(List<string> lsFiles)
        {
            var data = await _microService.MergeFile(lsFiles);

            return data;
        }

        private async Task ExecuteLoadResultItemsCommand()
        {
            IsBusy = true;

            // The list is read on a worker thread; ReplaceRange goes back to the UI thread, where
            // the bound list view takes its collection-changed events.
            await Task.Run(() =>
            {
                // Settings.FileList holds the result list as JSON text, which is turned back into
                // FileItem objects here.
                var fileItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.FileList);

                Device.BeginInvokeOnMainThread(() => ResultItems.ReplaceRange(fileItems));
            });

            IsBusy = false;
        }

        private void ExecuteLoadOptionItemsCommand()
        {
            // With no file selected, FileOptions keeps whatever it held before.
            if (CurrentFile == null) return;

            // A file with status Done gets Open, Share, Rename and Delete, and a file with any
            // other status gets only Retry and Delete.
            if (CurrentFile.FileStatus == FileStatus.Done)
            {
                FileOptions.ReplaceRange(new List<OptionItem>
                {
                    new OptionItem { Command = OptionCommand.Open, Title = "Open", Icon = "ic_folder_open_black_24dp" },
                    new OptionItem { Command = OptionCommand.Share, Title = "Share", Icon = "ic_share_black_24dp" },
                    new OptionItem { Command = OptionCommand.Rename, Title = "Rename", Icon = "ic_edit_black_24dp" },
                    new OptionItem { Command = OptionCommand.Delete, Title = "Delete", Icon = "ic_delete_black_24dp" }
                });
            }
            else
            {
                FileOptions.ReplaceRange(new List<OptionItem>
                {
                    new OptionItem { Command = OptionCommand.Retry, Title = "Retry", Icon = "ic_refresh_black_24dp" },
                    new OptionItem { Command = OptionCommand.Delete, Title = "Delete", Icon = "ic_delete_black_24dp" }
                });
            }
        }
    }
}
