/*
 * Records one conversion job, with its input files, output file and status, and derives the list
 * row's text, detail line and colors from them. DisplayText and the Done detail both read Output,
 * so Output must be set before those properties are bound.
 */
using PCLStorage;
using System;
using WeltaRa.Zeta.Helpers;
using WeltaRa.Zeta.Interfaces;
using Xamarin.Forms;

namespace WeltaRa.Zeta.Models
{
    public class FileItem : BaseDataObject
    {
        public FileInfo[] Input { get; set; }
        public FileInfo Output { get; set; }
        public FileStatus FileStatus { get; set; }
        public string DisplayIcon => "pdf";
        public string DisplayText => Output.FileName;
        public string DisplayDetail => GetDisplayDetail();
        /// <summary>
        /// Done is the only status shown without red.
        /// </summary>
        public Color DisplayDetailColor => FileStatus == FileStatus.Done ? Color.Default : Color.Red;
        public Color DisplayOptionIconColor => FileStatus == FileStatus.Done ? Color.LightSlateGray : Color.Red;

        private string GetDisplayDetail()
        {
            switch (FileStatus)
            {
                case FileStatus.Uploading:
                    return "File is uploading ...";
                case FileStatus.UploadFailed:
                    return "Upload failed";
                case FileStatus.Downloading:
                    return "File is downloading ...";
                case FileStatus.DownloadFailed:
                    return "Download failed";
                case FileStatus.Converting:
                    return "File is converting ...";
                case FileStatus.ConvertFailed:
                    return "Convert failed";
                case FileStatus.Done:
                    // On every read, Done checks the output path against the platform root folder
                    // and waits for the answer. A missing file shows "File not found"; otherwise
                    // the detail is the CreatedAt month and day, a bullet, and DisplayFileSize.
                    var exists = DependencyService.Get<IFileService>().RootFolder.CheckExistsAsync(Output.FilePath).Result == ExistenceCheckResult.FileExists;
                    if (!exists) return "File not found";
                    return $"{CreatedAt:MMMM dd} • {Output.DisplayFileSize}";
                // Any other FileStatus value shows as canceled.
                default:
                    return "Convert canceled";
            }
        }
    }
}
