// Stand-in for Plugin.Connectivity: connected while a network interface (loopback counts) is up.
using System.Linq;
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
        public static IConnectivity Current { get; } = new InterfaceConnectivity();
    }

    class InterfaceConnectivity : IConnectivity
    {
        /// <summary>
        /// Unlike the plugin on a phone, an interface that is up, loopback included, counts as
        /// connected.
        /// </summary>
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.OperationalStatus == OperationalStatus.Up
            || n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down);
    }
}
