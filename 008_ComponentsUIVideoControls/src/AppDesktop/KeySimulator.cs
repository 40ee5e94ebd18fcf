using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Presses keys in an app's window, e.g. "F11" to leave a browser's frame ("F11,Enter" for several).
    /// </summary>
    public static class KeySimulator
    {
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte vk, byte scan, uint flags, UIntPtr extraInfo);

        public static void Simulate(string keys, IntPtr hwnd)
        {
            if (string.IsNullOrEmpty(keys))
            {
                return;
            }

            NATIVE_UTIL.SetForegroundWindow(hwnd);
            foreach (var name in keys.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Enum.TryParse(name, true, out Key key))
                {
                    continue;
                }

                var vk = (byte)KeyInterop.VirtualKeyFromKey(key);
                keybd_event(vk, 0, 0, UIntPtr.Zero);
                keybd_event(vk, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                Thread.Sleep(50);
            }
        }
    }
}
