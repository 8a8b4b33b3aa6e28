// Shared helper for the plugin stand-ins (stand-ins for the phone's plugins): the app's data
// folder, where a phone keeps the app's private files.
using System;
using System.IO;

namespace Plugins
{
    internal static class AppDataFolder
    {
        internal const string AppName = "WeltaRa.Zeta";

        /// <summary>
        /// LocalApplicationData/WeltaRa.Zeta, computed on every access (so a changed XDG_DATA_HOME
        /// is seen) and created if missing.
        /// </summary>
        internal static string Path
        {
            get
            {
                var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                                     Environment.SpecialFolderOption.Create);
                var path = System.IO.Path.Combine(root, AppName);
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
