// Stand-in for the framework's wrapper of the native control-surface library (outside code).
using System;
using System.Threading;

namespace Framework.UI
{
    /// <summary>
    /// No surfaces are on this machine's network or serial ports: a probe finds none.
    /// A remote-surface client is a handle that reports its connection through the callback.
    /// </summary>
    public static class SurfaceInterop
    {
        public delegate void SurfaceConnStatusCallback(bool connected);

        private static long lastHandle;

        private static IntPtr NewHandle() { return new IntPtr(Interlocked.Increment(ref lastHandle)); }

        public static IntPtr SurfaceProbeCreate() { return NewHandle(); }

        public static void SurfaceProbeDestroy(IntPtr probe) { }

        /// <summary>Looks for surfaces: none answers here.</summary>
        public static void SurfaceProbeDiscover(IntPtr probe) { }

        public static int SurfaceProbeCount(IntPtr probe) { return 0; }

        public static long SurfaceProbeGetMacAddress(IntPtr probe, int index) { throw new ArgumentOutOfRangeException(nameof(index)); }

        public static long SurfaceProbeGetIpAddress(IntPtr probe, int index) { throw new ArgumentOutOfRangeException(nameof(index)); }

        public static IntPtr SurfaceComProbeCreate() { return NewHandle(); }

        public static void SurfaceComProbeDestroy(IntPtr probe) { }

        /// <summary>No serial-port surfaces are attached.</summary>
        public static int SurfaceComProbeGetComPort(IntPtr probe, int index) { return -1; }

        public static IntPtr SurfaceConnectClientCreate() { return NewHandle(); }

        /// <summary>No remote surface answers here: the callback reports "not connected".</summary>
        public static void SurfaceConnectClient(IntPtr client, int port, int remoteAddress, SurfaceConnStatusCallback callback)
        {
            callback?.Invoke(false);
        }

        public static void SurfaceConnectClientDisconnect(IntPtr client) { }
    }
}
