using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Follows which window is in the foreground and cuts holes (the app desktop areas) into the
    /// main window so the app desktop window below shows through.
    /// </summary>
    public static class WindowManager
    {
        private const int RGN_DIFF = 4;
        private static readonly List<WindowRegion> s_holes = new List<WindowRegion>();
        private static IntPtr s_lastForeground = IntPtr.Zero;
        private static bool s_initialized;

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool redraw);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        private static extern int CombineRgn(IntPtr dest, IntPtr src1, IntPtr src2, int mode);

        /// <summary>Raised with the new foreground window when it changed.</summary>
        public static event EventHandler<IntPtr> ActiveWindowChanged;

        public static void Init()
        {
            s_initialized = true;
        }

        public static bool IsInitialized()
        {
            return s_initialized;
        }

        /// <summary>Raises ActiveWindowChanged when the foreground window is not the one seen last.</summary>
        public static void _CheckCurrentAppFocus()
        {
            var hwnd = GetForegroundWindow();
            if (hwnd == s_lastForeground)
            {
                return;
            }

            s_lastForeground = hwnd;
            ActiveWindowChanged?.Invoke(null, hwnd);
        }

        /// <summary>Gives the window its whole area back.</summary>
        public static void Restore(IntPtr hwnd)
        {
            SetWindowRgn(hwnd, IntPtr.Zero, true);
        }

        /// <summary>Cuts the region out of the window (from the given region, or from its whole area) and returns the region now used.</summary>
        public static IntPtr Cut(IntPtr hwnd, WindowRegion hole, IntPtr region)
        {
            if (region == IntPtr.Zero)
            {
                NATIVE_UTIL.GetWindowRect(hwnd, out var rect);
                region = CreateRectRgn(0, 0, rect.RIGHT - rect.LEFT, rect.BOTTOM - rect.TOP);
            }

            var holeRgn = CreateRectRgn(hole.Left, hole.Top, hole.Right, hole.Bottom);
            CombineRgn(region, region, holeRgn, RGN_DIFF);
            NATIVE_UTIL.DeleteObject(holeRgn);
            var copy = CreateRectRgn(0, 0, 0, 0);
            CombineRgn(copy, region, IntPtr.Zero, 5);
            SetWindowRgn(hwnd, copy, true);
            return region;
        }

        public static void AddHole(WindowRegion hole)
        {
            s_holes.Add(hole);
            ApplyHoles();
        }

        public static void RemoveHole(WindowRegion hole)
        {
            s_holes.Remove(hole);
            ApplyHoles();
        }

        private static void ApplyHoles()
        {
            var window = Application.Current?.MainWindow;
            if (window == null)
            {
                return;
            }

            var hwnd = new WindowInteropHelper(window).Handle;
            Restore(hwnd);
            var region = IntPtr.Zero;
            foreach (var hole in s_holes)
            {
                region = Cut(hwnd, hole, region);
            }

            if (region != IntPtr.Zero)
            {
                NATIVE_UTIL.DeleteObject(region);
            }
        }
    }
}
