// Stands in for PCLStorage: a stand-in for the phone's storage plugin.
// The app's local folder is files/ in the app's data folder. Every method does its work before it
// returns (the app waits on CheckExistsAsync(...).Result on its main thread); failures are handed
// back in the returned task, as the phone's async methods do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugins;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists,
        OpenIfExists
    }

    public enum NameCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting,
        FailIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path);
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<IList<IFile>> GetFilesAsync();
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task DeleteAsync();
        Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting);
    }

    public static class FileSystem
    {
        static readonly IFileSystem current = new DiskFileSystem();

        public static IFileSystem Current => current;
    }

    internal static class Done
    {
        internal static Task<T> Run<T>(Func<T> work)
        {
            try { return Task.FromResult(work()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }

        internal static Task Run(Action work)
        {
            try { work(); return Task.CompletedTask; }
            catch (Exception e) { return Task.FromException(e); }
        }

        // "x.ext" when free, else "x (2).ext", "x (3).ext", … in the same directory.
        internal static IEnumerable<string> Candidates(string fullPath)
        {
            yield return fullPath;
            var dir = System.IO.Path.GetDirectoryName(fullPath);
            var stem = System.IO.Path.GetFileNameWithoutExtension(fullPath);
            var ext = System.IO.Path.GetExtension(fullPath);
            for (var n = 2; ; n++)
                yield return System.IO.Path.Combine(dir, $"{stem} ({n}){ext}");
        }

        internal static bool Taken(string path) => File.Exists(path) || Directory.Exists(path);
    }

    internal sealed class DiskFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                var path = System.IO.Path.Combine(AppDataFolder.Path, "files");
                Directory.CreateDirectory(path);
                return new DiskFolder(path);
            }
        }

        public Task<IFile> GetFileFromPathAsync(string path) => Done.Run<IFile>(() =>
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            var full = System.IO.Path.GetFullPath(path);
            return File.Exists(full) ? new DiskFile(full) : null;
        });
    }

    internal sealed class DiskFolder : IFolder
    {
        internal DiskFolder(string path)
        {
            Path = System.IO.Path.GetFullPath(path);
            Name = System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        }

        public string Name { get; }
        public string Path { get; }

        // Names may be full paths; Path.Combine then keeps the full path.
        string Resolve(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(Path, name));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option) => Done.Run<IFile>(() =>
        {
            var target = Resolve(desiredName);
            Directory.CreateDirectory(Path);
            switch (option)
            {
                case CreationCollisionOption.ReplaceExisting:
                    new FileStream(target, FileMode.Create, System.IO.FileAccess.Write).Dispose();
                    return new DiskFile(target);
                case CreationCollisionOption.FailIfExists:
                    new FileStream(target, FileMode.CreateNew, System.IO.FileAccess.Write).Dispose();
                    return new DiskFile(target);
                case CreationCollisionOption.OpenIfExists:
                    new FileStream(target, FileMode.OpenOrCreate, System.IO.FileAccess.Write).Dispose();
                    return new DiskFile(target);
                case CreationCollisionOption.GenerateUniqueName:
                    foreach (var candidate in Done.Candidates(target))
                    {
                        if (Done.Taken(candidate))
                            continue;
                        try
                        {
                            new FileStream(candidate, FileMode.CreateNew, System.IO.FileAccess.Write).Dispose();
                            return new DiskFile(candidate);
                        }
                        catch (IOException) when (Done.Taken(candidate))
                        {
                            // Someone else took the name just now: try the next one.
                        }
                    }
                    throw new InvalidOperationException("unreachable");
                default:
                    throw new ArgumentOutOfRangeException(nameof(option));
            }
        });

        public Task<IFile> GetFileAsync(string name) => Done.Run<IFile>(() =>
        {
            var path = Resolve(name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File does not exist: " + path, path);
            return new DiskFile(path);
        });

        public Task<IList<IFile>> GetFilesAsync() => Done.Run<IList<IFile>>(() =>
        {
            if (!Directory.Exists(Path))
                return new List<IFile>();
            return Directory.GetFiles(Path)
                .OrderBy(p => p, StringComparer.Ordinal)
                .Select(p => (IFile)new DiskFile(p))
                .ToList();
        });

        public Task<ExistenceCheckResult> CheckExistsAsync(string name) => Done.Run(() =>
        {
            var path = Resolve(name);
            if (File.Exists(path)) return ExistenceCheckResult.FileExists;
            if (Directory.Exists(path)) return ExistenceCheckResult.FolderExists;
            return ExistenceCheckResult.NotFound;
        });
    }

    internal sealed class DiskFile : IFile
    {
        internal DiskFile(string path) => Path = System.IO.Path.GetFullPath(path);

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => Done.Run<Stream>(() =>
        {
            switch (fileAccess)
            {
                case FileAccess.Read:
                    return new FileStream(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read);
                case FileAccess.ReadAndWrite:
                    return new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.None);
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileAccess));
            }
        });

        public Task DeleteAsync() => Done.Run(() =>
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path, Path);
            File.Delete(Path);
        });

        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting) => Done.Run(() =>
        {
            if (newPath == null) throw new ArgumentNullException(nameof(newPath));
            var target = System.IO.Path.GetFullPath(newPath);
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path, Path);
            if (string.Equals(target, Path, StringComparison.Ordinal))
                return; // already there

            switch (collisionOption)
            {
                case NameCollisionOption.ReplaceExisting:
                    if (File.Exists(target))
                        File.Delete(target);
                    File.Move(Path, target);
                    break;
                case NameCollisionOption.FailIfExists:
                    if (Done.Taken(target))
                        throw new IOException("File already exists: " + target);
                    File.Move(Path, target);
                    break;
                case NameCollisionOption.GenerateUniqueName:
                    target = null;
                    foreach (var candidate in Done.Candidates(System.IO.Path.GetFullPath(newPath)))
                    {
                        if (Done.Taken(candidate))
                            continue;
                        try
                        {
                            File.Move(Path, candidate);
                            target = candidate;
                            break;
                        }
                        catch (IOException) when (Done.Taken(candidate) && File.Exists(Path))
                        {
                            // Someone else took the name just now: try the next one.
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(collisionOption));
            }
            Path = target;
        });
    }
}
