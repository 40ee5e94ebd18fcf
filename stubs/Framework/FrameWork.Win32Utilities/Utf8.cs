// Stand-in for the framework's UTF-8 marshalling helper (outside code).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FrameWork.Win32Utilities
{
    public static class Utf8
    {
        /// <summary>Reads a UTF-8 string: length bytes, or up to the terminating zero when no length is given.</summary>
        public static string Utf8ToString(IntPtr nativeUtf8, uint? length = null)
        {
            if (nativeUtf8 == IntPtr.Zero)
                return null;
            int len = 0;
            if (length.HasValue)
                len = (int)length.Value;
            else
                while (Marshal.ReadByte(nativeUtf8, len) != 0)
                    len++;
            byte[] buffer = new byte[len];
            Marshal.Copy(nativeUtf8, buffer, 0, len);
            return Encoding.UTF8.GetString(buffer);
        }
    }
}
