/*
 * Platform device access: brightness and its mode, the app's version code and version name, its
 * package name, and Close.
 */
namespace WeltaRa.Zeta.Interfaces
{
    public interface IDevice
    {
        int Brightness { get; set; }
        int BrightnessMode { get; set; }
        int VersionCode { get; }
        string VersionName { get; }
        string PackageName { get; }
        void Close();
    }
}
