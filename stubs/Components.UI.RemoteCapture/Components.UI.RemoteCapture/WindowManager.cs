// Stand-in for the remote-capture library's window placement calls (outside code): the user32 calls it wraps.
using System;
using System.Runtime.InteropServices;

namespace Components.UI.RemoteCapture
{
    public static class WindowManager
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int LEFT;
            public int TOP;
            public int RIGHT;
            public int BOTTOM;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, [MarshalAs(UnmanagedType.Bool)] bool repaint);
    }
}
