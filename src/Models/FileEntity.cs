/*
 * Declares the states a file moves through and the commands that can act on it.
 */
using Newtonsoft.Json;

namespace WeltaRa.Zeta.Models
{
    /// <summary>
    /// Upload, convert and download each have an in-progress value and a failed value.
    /// </summary>
    public enum FileStatus
    {
        Init,
        Done,
        Uploading,
        UploadFailed,
        Converting,
        ConvertFailed,
        Downloading,
        DownloadFailed
    }

    public enum OptionCommand
    {
        Open,
        Share,
        Detail,
        Rename,
        Delete,
		Retry
    }
}
