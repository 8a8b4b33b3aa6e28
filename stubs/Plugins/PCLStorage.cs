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

        public Task<IFile> GetFileFromPathAsync(string path) =>
            Task.FromResult<IFile>(File.Exists(path) ? new DiskFile(path) : null);
    }

    internal sealed class DiskFolder : IFolder
    {
        internal DiskFolder(string path) => Path = path;

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        // Names may be full paths; Path.Combine then keeps the full path.
        string Resolve(string name) => System.IO.Path.Combine(Path, name);

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option) => Done.Run<IFile>(() =>
        {
            var target = Resolve(desiredName);
            // Only GenerateUniqueName and ReplaceExisting are handled here; FailIfExists and
            // OpenIfExists fault the returned task with NotSupportedException, whereas PCLStorage
            // supports all four options.
            if (option == CreationCollisionOption.GenerateUniqueName)
            {
                // "x.ext" when free, else "x (2).ext", "x (3).ext", ...
                var stem = System.IO.Path.GetFileNameWithoutExtension(desiredName);
                var extension = System.IO.Path.GetExtension(desiredName);
                for (var n = 2; File.Exists(target); n++)
                    target = Resolve($"{stem} ({n}){extension}");
            }
            else if (option != CreationCollisionOption.ReplaceExisting)
                throw new NotSupportedException(option.ToString());
            File.WriteAllBytes(target, new byte[0]);
            return new DiskFile(target);
        });

        public Task<IFile> GetFileAsync(string name) => Done.Run<IFile>(() =>
        {
            var path = Resolve(name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File does not exist: " + path, path);
            return new DiskFile(path);
        });

        public Task<IList<IFile>> GetFilesAsync() =>
            Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(p => (IFile)new DiskFile(p)).ToList());

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var path = Resolve(name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }
    }

    internal sealed class DiskFile : IFile
    {
        internal DiskFile(string path) => Path = path;

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => Done.Run<Stream>(() =>
            new FileStream(Path, FileMode.Open, fileAccess == FileAccess.Read ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite));

        public Task DeleteAsync() => Done.Run(() => File.Delete(Path));

        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting) => Done.Run(() =>
        {
            // Only ReplaceExisting is handled here; FailIfExists and GenerateUniqueName fault the
            // returned task with NotSupportedException, whereas PCLStorage supports them.
            if (collisionOption != NameCollisionOption.ReplaceExisting)
                throw new NotSupportedException(collisionOption.ToString());
            if (File.Exists(newPath))
                File.Delete(newPath);
            File.Move(Path, newPath);
            Path = newPath;
        });
    }
}
