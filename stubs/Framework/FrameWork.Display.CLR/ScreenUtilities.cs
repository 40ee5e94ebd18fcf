// Stand-in for the display library's monitor mode setter (outside code): asks Windows for the mode.
using System.Runtime.InteropServices;
using Framework.UI.Graphics;

namespace FrameWork.Display.CLR
{
    public static class ScreenUtilities
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
            public int dmFields, dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
            public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);

        /// <summary>Sets the display's mode; false when Windows refuses it.</summary>
        public static bool SetMonitorFrequencyAndResolution(Framework.UI.Graphics.Display display, int width, int height, int frequency)
        {
            DEVMODE mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)), dmPelsWidth = width, dmPelsHeight = height, dmDisplayFrequency = frequency, dmFields = 0x80000 | 0x100000 | 0x400000 };
            try
            {
                // The display argument is ignored in this stub: ChangeDisplaySettings acts on the
                // default display device, with flags 0 changing its mode at once, whichever
                // display is passed.
                return ChangeDisplaySettings(ref mode, 0) == 0;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
