/*
 * Gathers window handles through Win32 enumeration. GetWindows walks every top-level window and
 * keeps only those whose owning process id matches, reading each title through
 * NATIVE_UTIL.GetWindowText into a 256-character buffer. GetChildWindows collects every handle
 * that EnumChildWindows reports under the parent. In both, the callback fills a list it captured,
 * and the list is returned after the enumeration call completes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Lists the windows of a process and the child windows of a window.
    /// </summary>
    public static class WindowUtil
    {
        private delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumChildWindows(IntPtr parent, EnumWindowsProc callback, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId);

        /// <summary>The top-level windows of the process, with their titles.</summary>
        public static List<ProcWnd> GetWindows(int processId)
        {
            var result = new List<ProcWnd>();
            EnumWindows((hwnd, l) =>
            {
                GetWindowThreadProcessId(hwnd, out var pid);
                // pid is a uint and processId an int, so both are widened to long before
                // comparing; a negative processId therefore never matches.
                if (pid == processId)
                {
                    var sb = new StringBuilder(256);
                    NATIVE_UTIL.GetWindowText(hwnd, sb, sb.Capacity);
                    result.Add(new ProcWnd(hwnd, sb.ToString()));
                }
                // Returning true keeps the enumeration going; false would stop it after this
                // window.
                return true;
            }, IntPtr.Zero);
            return result;
        }

        public static List<IntPtr> GetChildWindows(IntPtr parent)
        {
            var result = new List<IntPtr>();
            EnumChildWindows(parent, (hwnd, l) => { result.Add(hwnd); return true; }, IntPtr.Zero);
            return result;
        }
    }
}
