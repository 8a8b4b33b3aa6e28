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

        public string Id => File.Exists(MachineIdFile) ? File.ReadAllText(MachineIdFile).Trim() : Environment.MachineName;

        public string Model => Environment.MachineName;

        public string Version => Environment.OSVersion.Version.ToString();
    }
}
