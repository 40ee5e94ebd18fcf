// Stand-in for the debug library's program log (outside code): written to the debug output.
namespace FrameWork.Debug.CLR
{
    public static class Log
    {
        public static bool IsClosed { get; private set; }

        /// <summary>Ends the log; later writes are dropped.</summary>
        public static void Close()
        {
            IsClosed = true;
        }
    }
}
