// Stand-in for Xamarin.Essentials (its served build only throws): Connectivity asks this machine
// whether the service the app talks to can be reached.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        private static readonly TimeSpan _probeTimeout = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan _cacheTime = TimeSpan.FromSeconds(1);
        private static readonly object _lock = new object();
        private static NetworkAccess _cached;
        private static DateTime _cachedAt = DateTime.MinValue;
        private static Uri _probeAddress;

        /// <summary>
        /// Set by the phone stand-in to the service's base address. While set, NetworkAccess is
        /// Internet only when a TCP connection to its host and port opens within half a second.
        /// While null, NetworkAccess is Internet when a network interface other than loopback is up.
        /// </summary>
        public static Uri ProbeAddress
        {
            get => _probeAddress;
            set
            {
                lock (_lock)
                {
                    _probeAddress = value;
                    _cachedAt = DateTime.MinValue;
                }
            }
        }

        /// <summary>Measured at most once a second; callers in between get the last answer.</summary>
        public static NetworkAccess NetworkAccess
        {
            get
            {
                lock (_lock)
                {
                    if (DateTime.UtcNow - _cachedAt < _cacheTime)
                        return _cached;
                    _cached = _probeAddress != null ? Probe(_probeAddress) : FromInterfaces();
                    _cachedAt = DateTime.UtcNow;
                    return _cached;
                }
            }
        }

        private static NetworkAccess Probe(Uri address)
        {
            try
            {
                using var client = new TcpClient();
                var connect = client.ConnectAsync(address.DnsSafeHost, address.Port);
                return connect.Wait(_probeTimeout) && client.Connected ? NetworkAccess.Internet : NetworkAccess.None;
            }
            catch (Exception)
            {
                return NetworkAccess.None;
            }
        }

        private static NetworkAccess FromInterfaces() =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n =>
                n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet
                : NetworkAccess.None;
    }
}
