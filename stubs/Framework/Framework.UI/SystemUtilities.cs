// Stand-in for the framework's system utilities (outside code).
using System.Diagnostics;

namespace Framework.UI
{
    public static class SystemUtilities
    {
        public static void RunCommandLine(string fileName, string arguments)
        {
            Process.Start(fileName, arguments);
        }
    }
}
