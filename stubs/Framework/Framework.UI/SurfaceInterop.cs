// Stand-in for the framework's wrapper of the native control-surface library (outside code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Framework.UI
{
    /// <summary>
    /// A probe finds the surfaces that answer on the surface port (23) at the addresses listed in the setting
    /// /surfaces/addresses (IPv4 addresses separated by spaces or commas); a MAC address cannot be read over TCP,
    /// so a surface's is reported as its packed address. No serial-port surfaces are attached.
    /// A remote-surface client connects over TCP to the address and port given and reports through the callback
    /// whether it connected. Addresses are packed with the first byte highest (127.0.0.1 is 0x7F000001).
    /// </summary>
    public static class SurfaceInterop
    {
        public delegate void SurfaceConnStatusCallback(bool connected);

        private const int SurfacePort = 23;
        private static long lastHandle;
        private static readonly Dictionary<IntPtr, List<long>> probes = new Dictionary<IntPtr, List<long>>();
        private static readonly Dictionary<IntPtr, TcpClient> clients = new Dictionary<IntPtr, TcpClient>();

        private static IntPtr NewHandle() { return new IntPtr(Interlocked.Increment(ref lastHandle)); }

        private static IPAddress Unpack(long address) { return new IPAddress(BitConverter.GetBytes((int)address).Reverse().ToArray()); }

        public static IntPtr SurfaceProbeCreate()
        {
            var probe = NewHandle();
            lock (probes) probes[probe] = new List<long>();
            return probe;
        }

        public static void SurfaceProbeDestroy(IntPtr probe) { lock (probes) probes.Remove(probe); }

        /// <summary>Keeps the listed addresses at which a surface accepts a connection on the surface port.</summary>
        public static void SurfaceProbeDiscover(IntPtr probe)
        {
            var found = new List<long>();
            foreach (var text in FrameWork.Versions.CLR.Access.Setting("/surfaces/addresses").Split(new[] { ' ', ',', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                IPAddress address;
                if (!IPAddress.TryParse(text, out address) || address.AddressFamily != AddressFamily.InterNetwork)
                    continue;
                using (var client = new TcpClient())
                    try
                    {
                        if (client.ConnectAsync(address, SurfacePort).Wait(1000))
                            found.Add(BitConverter.ToUInt32(address.GetAddressBytes().Reverse().ToArray(), 0));
                    }
                    catch (AggregateException) { }
            }
            lock (probes) probes[probe] = found;
        }

        public static int SurfaceProbeCount(IntPtr probe) { lock (probes) return probes[probe].Count; }

        public static long SurfaceProbeGetMacAddress(IntPtr probe, int index) { return SurfaceProbeGetIpAddress(probe, index); }

        public static long SurfaceProbeGetIpAddress(IntPtr probe, int index) { lock (probes) return probes[probe][index]; }

        public static IntPtr SurfaceComProbeCreate() { return NewHandle(); }

        public static void SurfaceComProbeDestroy(IntPtr probe) { }

        /// <summary>No serial-port surfaces are attached.</summary>
        public static int SurfaceComProbeGetComPort(IntPtr probe, int index) { return -1; }

        public static IntPtr SurfaceConnectClientCreate()
        {
            var client = NewHandle();
            lock (clients) clients[client] = new TcpClient();
            return client;
        }

        /// <summary>Connects in the background; the callback then tells whether the connection was made.</summary>
        public static void SurfaceConnectClient(IntPtr client, int port, int remoteAddress, SurfaceConnStatusCallback callback)
        {
            TcpClient tcp;
            lock (clients) tcp = clients[client];
            tcp.ConnectAsync(Unpack(remoteAddress), port).ContinueWith(t => callback?.Invoke(t.Status == TaskStatus.RanToCompletion));
        }

        public static void SurfaceConnectClientDisconnect(IntPtr client)
        {
            TcpClient tcp;
            lock (clients)
                if (clients.TryGetValue(client, out tcp))
                {
                    clients.Remove(client);
                    tcp.Close();
                }
        }
    }
}
