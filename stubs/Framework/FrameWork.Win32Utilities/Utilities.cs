// Stand-in for the framework's Win32 utilities (outside code).
using System.Diagnostics;

namespace FrameWork.Win32Utilities
{
    public static class Utilities
    {
        public static void FrameworkDebugOutput(string message)
        {
            Trace.WriteLine(message);
        }

        public static void FrameworkDebugOutput(string message, string category)
        {
            Trace.WriteLine(message, category);
        }

        /// <summary>The vendor's capture hardware is never present where this stand-in runs.</summary>
        public static bool HasZennoNiaHardware()
        {
            return false;
        }
    }
}
