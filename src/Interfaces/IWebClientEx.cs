/*
 * Declares the upload and download progress and completion delegates, the toast kind enum, and the
 * web client contract whose events report transfer progress and completion.
 */
using System.Threading.Tasks;
using PCLStorage;

/// <summary>
/// These delegates are declared outside the namespace, so they live in the global namespace.
/// </summary>
public delegate void DownloadFileCompleted(object sender, DownloadProgressCompletedEventArgs e);

public delegate void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e);

public delegate void UploadFileCompleted(object sender, ProgressCompletedEventArgs e);

public delegate void UploadProgressChanged(object sender, ProgressChangedEventArgs e);

namespace WeltaRa.Zeta.Interfaces
{
    /// <summary>
    /// ToToast defaults to Info and, when no title is given, uses the uppercased member name as the
    /// title.
    /// </summary>
    public enum ToastNotificationType
    {
        Info,
        Success,
        Error,
        Warning
    }

    public interface IWebClientEx
    {
        event UploadProgressChanged UploadProgressChanged;

        event UploadFileCompleted UploadFileCompleted;

        event DownloadProgressChanged DownloadProgressChanged;

        event DownloadFileCompleted DownloadFileCompleted;

        Task UploadFile(string[] fileData, string address);

        Task DownloadFile(string address);
    }
}
