// Stands in for Plugin.DeviceInfo: a stand-in for the phone's device-info plugin.
// The stand-in phone is an Android phone; its id, model and version are read from this machine.
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public enum Platform
    {
        Android,
        iOS,
        Windows,
        Unknown
    }

    public interface IDeviceInfo
    {
        Platform Platform { get; }
        string Id { get; }
        string Model { get; }
        string Version { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        static readonly IDeviceInfo current = new MachineDeviceInfo();

        public static IDeviceInfo Current => current;
    }

    internal sealed class MachineDeviceInfo : IDeviceInfo
    {
        const string MachineIdFile = "/etc/machine-id";

        public Platform Platform => Platform.Android;

        public string Id
        {
            get
            {
                try
                {
                    if (File.Exists(MachineIdFile))
                    {
                        var id = File.ReadAllText(MachineIdFile).Trim();
                        if (id.Length > 0)
                            return id;
                    }
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                return Environment.MachineName;
            }
        }

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();
    }
}
