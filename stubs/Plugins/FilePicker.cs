// Stands in for Plugin.FilePicker: a stand-in for the phone's file-picker plugin.
// Instead of the phone's picker screen, it asks the person at the host for a path.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] DataArray { get; set; }
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        static readonly IFilePicker current = new PathFilePicker();
        static Func<string> askPath = AskOnConsole;

        public static IFilePicker Current => current;

        /// <summary>
        /// How the picker gets its answer: a path, or empty/null to cancel. The host and tests may
        /// replace it; setting null restores the default, which asks on the console.
        /// </summary>
        public static Func<string> AskPath
        {
            get => askPath;
            set => askPath = value ?? AskOnConsole;
        }

        static string AskOnConsole()
        {
            Console.WriteLine("File to pick (path, empty to cancel):");
            return Console.ReadLine();
        }
    }

    internal sealed class PathFilePicker : IFilePicker
    {
        // allowedTypes is a MIME filter for the phone's picker screen; a typed path cannot be
        // filtered beforehand, and the app checks the extension itself.
        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            var answer = CrossFilePicker.AskPath()?.Trim();
            if (string.IsNullOrEmpty(answer))
                return Task.FromResult<FileData>(null);

            if (!File.Exists(answer))
            {
                Console.WriteLine("No such file: " + answer);
                return Task.FromResult<FileData>(null);
            }

            var data = new FileData
            {
                FileName = Path.GetFileName(answer),
                FilePath = Path.GetFullPath(answer),
                DataArray = File.ReadAllBytes(answer)
            };
            return Task.FromResult(data);
        }
    }
}
