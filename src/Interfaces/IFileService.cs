/*
 * Platform file access: a PCLStorage root folder, opening or sending a file by path, and reading a
 * file's last-modified time.
 */
using PCLStorage;
using System;

namespace WeltaRa.Zeta.Interfaces
{
    public interface IFileService
    {
        IFolder RootFolder { get; }

        void OpenFile(string filePath, bool useDefaultApp = true);

        void SendFile(string filePath, bool useDefaultApp = true);

        DateTime GetLastModified(string filePath);
    }
}
