/*
 * Registered with Xamarin.Forms' DependencyService as the IDevice, it reports the package name and
 * version of the assembly holding App, keeps brightness values as plain properties, and exits the
 * process on Close.
 */
using System;
using System.Reflection;
using WeltaRa.Zeta.Interfaces;
using WeltaRa.Zeta.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(AppDevice))]

namespace WeltaRa.Zeta.Services
{
    /// <summary>
    /// The app's package name and version, taken from this assembly's name and version.
    /// </summary>
    public class AppDevice : IDevice
    {
        private static readonly AssemblyName App = typeof(App).Assembly.GetName();

        public int Brightness { get; set; }
        public int BrightnessMode { get; set; }
        /// <summary>
        /// Packs major, minor and build into one number, e.g. version 2.3.4 gives 2*10000 + 3*100 +
        /// 4 = 20304.
        /// </summary>
        public int VersionCode => App.Version.Major * 10000 + App.Version.Minor * 100 + App.Version.Build;
        public string VersionName => App.Version.ToString(3);
        public string PackageName => App.Name;

        public void Close()
        {
            Environment.Exit(0);
        }
    }
}
