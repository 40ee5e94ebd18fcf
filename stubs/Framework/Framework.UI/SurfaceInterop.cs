// Stand-in for the framework's wrapper of the native control-surface library (outside code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework.UI
{
    /// <summary>
    /// Finds no surfaces by itself: a probe reports the surfaces announced to it in this process.
    /// A remote-surface client is a handle that reports its connection through the callback.
    /// </summary>
    public static class SurfaceInterop
    {
        public delegate void SurfaceConnStatusCallback(bool connected);

        private static readonly Dictionary<long, long> announced = new Dictionary<long, long>();
        private static readonly Dictionary<IntPtr, KeyValuePair<long, long>[]> probes = new Dictionary<IntPtr, KeyValuePair<long, long>[]>();
        private static long lastHandle;

        /// <summary>Makes a surface (MAC, packed IPv4 address) visible to later probes.</summary>
        public static void AnnounceSurface(long macAddress, long ipAddress)
        {
            lock (announced) announced[macAddress] = ipAddress;
        }

        public static void WithdrawSurface(long macAddress)
        {
            lock (announced) announced.Remove(macAddress);
        }

        private static IntPtr NewHandle(KeyValuePair<long, long>[] found)
        {
            lock (announced)
            {
                var handle = new IntPtr(++lastHandle);
                probes[handle] = found;
                return handle;
            }
        }

        private static KeyValuePair<long, long>[] Found(IntPtr probe)
        {
            lock (announced) return probes.TryGetValue(probe, out var found) ? found : new KeyValuePair<long, long>[0];
        }

        public static IntPtr SurfaceProbeCreate() { return NewHandle(new KeyValuePair<long, long>[0]); }

        public static void SurfaceProbeDestroy(IntPtr probe) { lock (announced) probes.Remove(probe); }

        public static void SurfaceProbeDiscover(IntPtr probe)
        {
            lock (announced) if (probes.ContainsKey(probe)) probes[probe] = announced.ToArray();
        }

        public static int SurfaceProbeCount(IntPtr probe) { return Found(probe).Length; }

        public static long SurfaceProbeGetMacAddress(IntPtr probe, int index) { return Found(probe)[index].Key; }

        public static long SurfaceProbeGetIpAddress(IntPtr probe, int index) { return Found(probe)[index].Value; }

        public static IntPtr SurfaceComProbeCreate() { return NewHandle(new KeyValuePair<long, long>[0]); }

        public static void SurfaceComProbeDestroy(IntPtr probe) { SurfaceProbeDestroy(probe); }

        /// <summary>No serial-port surfaces are attached.</summary>
        public static int SurfaceComProbeGetComPort(IntPtr probe, int index) { return -1; }

        public static IntPtr SurfaceConnectClientCreate() { return NewHandle(new KeyValuePair<long, long>[0]); }

        /// <summary>No remote surface answers here: the callback reports "not connected".</summary>
        public static void SurfaceConnectClient(IntPtr client, int port, int remoteAddress, SurfaceConnStatusCallback callback)
        {
            callback?.Invoke(false);
        }

        public static void SurfaceConnectClientDisconnect(IntPtr client) { SurfaceProbeDestroy(client); }
    }
}
