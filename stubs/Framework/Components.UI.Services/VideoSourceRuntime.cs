// Stand-in for the services library's video source helpers (outside code).
using System.Windows;

namespace Components.UI.Services
{
    public static class VideoSourceRuntime
    {
        /// <summary>The frame size to stream a source at; a source given as a size streams at that size.</summary>
        public static Size CalculateStreamingWxH(object videoSource)
        {
            return videoSource is Size ? (Size)videoSource : Size.Empty;
        }
    }
}
