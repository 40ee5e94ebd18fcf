/*
 * Declares kernel32 entry points for opening files and for creating, signalling and closing event
 * handles, and adds one helper that opens a file through CreateFile and wraps the handle in a
 * FileStream. The helper passes the FileAccess, FileShare and FileMode values straight through as
 * the native flags.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Components.UI.Ext
{
    public class ExtNativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(
            string lpFileName,
            FileAccess dwDesiredAccess,
            FileShare dwShareMode,
            IntPtr lpSecurityAttributes,
            FileMode dwCreationDisposition,
            int dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        [DllImport("kernel32.dll")]
        internal static extern bool SetEvent(IntPtr hEvent);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// FileMode values Open, Create, CreateNew, OpenOrCreate and Truncate line up with
        /// CreateFile's creation dispositions, which is why they can be passed unchanged.
        /// </summary>
        public static FileStream CreateFileStream(string path, FileAccess access, FileMode mode, FileShare share)
        {
            // CreateFile has no append disposition, so Append becomes OpenOrCreate. The stream
            // is then moved to the end of the file.
            bool append = mode == FileMode.Append;
            if (append)
                mode = FileMode.OpenOrCreate;

            SafeFileHandle fileHandle = CreateFile(path, access, share, IntPtr.Zero, mode, 0, IntPtr.Zero);

            // Because the import sets SetLastError, the parameterless Win32Exception picks up the
            // error code left by the failed CreateFile call.
            if (fileHandle.IsInvalid)
                throw new IOException("Could not open file stream.", new Win32Exception());

            // The FileStream takes ownership of the SafeFileHandle, so disposing the stream closes
            // the handle.
            FileStream stream = new FileStream(fileHandle, access);
            // Positions the stream at the end of the file so that writes land after existing
            // content, giving append behaviour on top of OpenOrCreate.
            if (append)
                stream.Seek(0, SeekOrigin.End);
            return stream;
        }
    }
}
