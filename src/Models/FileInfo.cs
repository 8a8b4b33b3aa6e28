/*
 * Holds a file's name, path, extension and byte size, and formats the size for display.
 */
using WeltaRa.Zeta.Helpers;

namespace WeltaRa.Zeta.Models
{
    public class FileInfo : BaseDataObject
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string Extension { get; set; }
        public long FileSize { get; set; }
        public string DisplayFileSize => ConvertFileSizeToString();
        public string Icon { get; set; } = "pdf";

        /// <summary>
        /// Divides by 1024 until the value is under 1024 or the unit reaches TB, then prints up to
        /// two decimals; e.g. 1536 gives "1.5 KB" and 0 gives "0 B".
        /// </summary>
        private string ConvertFileSizeToString()
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            double len = FileSize;
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }
            return string.Format("{0:0.##} {1}", len, sizes[order]);
        }
    }
}
