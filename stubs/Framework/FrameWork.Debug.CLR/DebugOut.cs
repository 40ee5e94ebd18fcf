// Stand-in for the framework's debug output (outside code).
using System.Diagnostics;

namespace FrameWork.Debug.CLR
{
    public static class DebugOut
    {
        public static void FrameworkDebugOutput(string message, string category)
        {
            Trace.WriteLine(message, category);
        }
    }
}
