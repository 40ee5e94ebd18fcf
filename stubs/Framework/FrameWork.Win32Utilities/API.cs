// Stand-in for the framework's Win32 API helpers (outside code): the Windows taskbar is shown and hidden.
using System;
using System.Runtime.InteropServices;

namespace FrameWork.Win32Utilities
{
    public static class API
    {
        public static class Taskbar
        {
            [DllImport("user32.dll")]
            private static extern IntPtr FindWindow(string className, string windowName);

            [DllImport("user32.dll")]
            private static extern bool ShowWindow(IntPtr hwnd, int command);

            /// <summary>True after Hide until Show.</summary>
            public static bool IsHidden { get; private set; }

            public static void Hide()
            {
                IsHidden = true;
                ShowWindow(FindWindow("Shell_TrayWnd", null), 0);
            }

            public static void Show()
            {
                IsHidden = false;
                ShowWindow(FindWindow("Shell_TrayWnd", null), 5);
            }
        }
    }
}
