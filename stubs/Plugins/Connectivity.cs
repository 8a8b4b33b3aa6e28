// Stands in for Plugin.Connectivity: a stand-in for the phone's connectivity plugin.
// Whether the app is connected is read from this machine's network interfaces.
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        static readonly IConnectivity current = new MachineConnectivity();

        public static IConnectivity Current => current;
    }

    internal sealed class MachineConnectivity : IConnectivity
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
