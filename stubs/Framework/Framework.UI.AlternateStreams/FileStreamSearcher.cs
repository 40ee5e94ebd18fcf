// Stand-in for the framework's search of a file's alternate data streams (outside code), using the Win32 stream enumeration.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI.AlternateStreams
{
    public static class FileStreamSearcher
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WIN32_FIND_STREAM_DATA
        {
            public long StreamSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 296)]
            public string StreamName;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindFirstStreamW(string fileName, int infoLevel, out WIN32_FIND_STREAM_DATA data, uint flags);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool FindNextStreamW(IntPtr handle, out WIN32_FIND_STREAM_DATA data);

        [DllImport("kernel32.dll")]
        private static extern bool FindClose(IntPtr handle);

        /// <summary>The names of the file's alternate streams (without the leading ':' and the ":$DATA" suffix); null when none can be read.</summary>
        public static List<string> GetStreams(string path)
        {
            var handle = FindFirstStreamW(path, 0, out var data, 0);
            if (handle == new IntPtr(-1))
                return null;
            var result = new List<string>();
            try
            {
                do
                {
                    var name = data.StreamName.TrimStart(':');
                    var end = name.IndexOf(':');
                    name = end >= 0 ? name.Substring(0, end) : name;
                    if (name.Length > 0)
                        result.Add(name);
                }
                while (FindNextStreamW(handle, out data));
            }
            finally
            {
                FindClose(handle);
            }
            return result;
        }
    }
}
