// Stand-in for the debug library's global command provider that XAML binds to (outside code): plain state.
namespace FrameWork.Debug.CLR
{
    public class GlobalCommandProvider
    {
        public static GlobalCommandProvider Instance { get; } = new GlobalCommandProvider();

        public GrabProvider GetGrabProvider { get; } = new GrabProvider();

        public class GrabProvider
        {
            /// <summary>Whether a new grab adds a channel.</summary>
            public bool IsAddGrabChannel { get; set; }
        }
    }
}
