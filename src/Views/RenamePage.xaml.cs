/*
 * A popup renames the file behind a FileItem on disk, keeping its extension. OK checks the typed
 * name, refuses a target that already exists, moves the file, then updates the matching entry in
 * the JSON list stored in Settings.FileList. The main view model then reloads its list, and the
 * popup closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PCLStorage;
using Rg.Plugins.Popup.Pages;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Models;
using WeltaRa.Zeta.ViewModels;
using Xamarin.Forms.Xaml;

namespace WeltaRa.Zeta.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenamePage : PopupPage
    {
        protected MainViewModel ViewModel => BindingContext as MainViewModel;

        public FileItem FileItem { get; set; }

        public RenamePage(FileItem fileItem)
        {
            InitializeComponent();
            FileItem = fileItem;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The extension is left out here because OK appends Output.Extension again, so the
            // user cannot change it.
            txtRename.Text = Path.GetFileNameWithoutExtension(FileItem.Output.FileName);
            txtRename.Focus();
        }

        private async void Cancel_OnClicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
        }

        private async void OK_OnClicked(object sender, EventArgs e)
        {
            // An empty name returns with no message, and the popup stays open.
            if (txtRename.Text.Length <= 0) return;

            // A path separator or another character no file name takes would move the file out of
            // its folder or fail the move.
            if (txtRename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                "Invalid filename.".ToToast(ToastNotificationType.Info);
                return;
            }

            var dir = Path.GetDirectoryName(FileItem.Output.FilePath);
            var newFilePath = Path.Combine(dir, txtRename.Text + FileItem.Output.Extension);

            // Keeping the current name hits this check too, because the file itself is found at
            // the target path.
            var newFileExists = await FileSystem.Current.GetFileFromPathAsync(newFilePath);
            if (newFileExists != null)
            {
                "Filename already exists.".ToToast(ToastNotificationType.Info);
                return;
            }

            var file = await FileSystem.Current.GetFileFromPathAsync(FileItem.Output.FilePath);
            if (file == null)
            {
                "File not found".ToToast(ToastNotificationType.Info);
                return;
            }

            await file.MoveAsync(newFilePath, NameCollisionOption.ReplaceExisting);

            // Only the stored list is changed. The FileItem passed in keeps its old path. If no
            // entry has the same Id, the file is still moved, but nothing is saved or reloaded.
            var fileList = JsonConvert.DeserializeObject<List<FileItem>>(Settings.FileList);
            var f = fileList.FirstOrDefault(p => p.Id == FileItem.Id);
            if (f != null)
            {
                f.Output.FilePath = newFilePath;
                f.Output.FileName = Path.GetFileName(newFilePath);
                Settings.FileList = JsonConvert.SerializeObject(fileList);

                ViewModel.LoadResultItemsCommand.Execute(null);
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
        }
    }
}
