// Stand-in for the framework's network helpers (outside code).
using System;

namespace Framework.UI
{
    public static class NetworkUtilities
    {
        public static string GetComputerName()
        {
            return Environment.MachineName;
        }
    }
}
