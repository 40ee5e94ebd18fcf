// Stand-in for the remote-capture library's Win32 declarations (outside code): the user32/dwmapi calls it wraps.
using System;
using System.Runtime.InteropServices;

namespace Components.UI.RemoteCapture
{
    public static class NativeMethods
    {
        public enum ShowWindowEnum
        {
            Minimize = 6
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowEnum flags);

        [DllImport("user32.dll")]
        public static extern uint GetDoubleClickTime();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO info);

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        private static extern int DwmIsCompositionEnabledNative([MarshalAs(UnmanagedType.Bool)] out bool enabled);

        public static bool DwmIsCompositionEnabled()
        {
            bool enabled;
            return DwmIsCompositionEnabledNative(out enabled) == 0 && enabled;
        }

        /// <summary>Milliseconds since the last keyboard or mouse input.</summary>
        public static uint GetIdleTime()
        {
            var info = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf(typeof(LASTINPUTINFO)) };
            GetLastInputInfo(ref info);
            return (uint)Environment.TickCount - info.dwTime;
        }

        public static int GET_X_LPARAM(IntPtr lParam)
        {
            return unchecked((short)(long)lParam);
        }

        public static int GET_Y_LPARAM(IntPtr lParam)
        {
            return unchecked((short)((long)lParam >> 16));
        }
    }
}
