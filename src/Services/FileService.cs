using System;
using System.IO;
using PCLStorage;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileService))]

namespace WeltaRa.Zeta.Services
{
    /// <summary>
    /// The app's folder is the local storage folder; opening and sending hand the file to the phone
    /// by its file URI.
    /// </summary>
    public class FileService : IFileService
    {
        public IFolder RootFolder => FileSystem.Current.LocalStorage;

        public void OpenFile(string filePath, bool useDefaultApp = true)
        {
            Device.OpenUri(new Uri(filePath));
        }

        public void SendFile(string filePath, bool useDefaultApp = true)
        {
            Device.OpenUri(new Uri(filePath));
        }

        public DateTime GetLastModified(string filePath)
        {
            return File.GetLastWriteTime(filePath);
        }
    }
}
