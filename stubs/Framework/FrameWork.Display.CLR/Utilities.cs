// Stand-in for the display library's window helpers (outside code).
using System;
using System.Runtime.InteropServices;

namespace FrameWork.Display.CLR
{
    public static class Utilities
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>Brings the window to the foreground.</summary>
        public static void SetForegroundWindowEvil(IntPtr hWnd)
        {
            SetForegroundWindow(hWnd);
        }
    }
}
