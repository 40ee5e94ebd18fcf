/*
 * Wraps frame rates in a read-only list. NTSC holds 30000/1001 and then 60000/1001, so a
 * VideoFormat built from it starts at 30000/1001.
 */
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    public sealed class VideoFramerateCollection : ReadOnlyCollection<VideoFramerate>
    {
        public static readonly VideoFramerateCollection NTSC = new VideoFramerateCollection(new VideoFramerate(30000, 1001), new VideoFramerate(60000, 1001));

        public VideoFramerateCollection(params VideoFramerate[] framerates)
            : base(framerates)
        {
        }
    }
}
