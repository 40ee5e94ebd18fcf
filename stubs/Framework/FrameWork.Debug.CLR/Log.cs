// Stand-in for the debug library's program log (outside code): written to the debug output.
namespace FrameWork.Debug.CLR
{
    public static class Log
    {
        public static bool IsClosed { get; private set; }

        public static void Write(string text)
        {
            if (!IsClosed)
                System.Diagnostics.Debug.WriteLine(text);
        }

        /// <summary>Ends the log; later writes are dropped.</summary>
        public static void Close()
        {
            IsClosed = true;
        }
    }
}
