using System.Collections.Concurrent;
using Components.UI.Config;
using Components.UI.DDR.Models;

namespace Components.UI.DDR
{
    /// <summary>
    /// Media information of the clip files already known, by path, so that a file is read for it
    /// only once.
    /// </summary>
    public static class ClipInfoLoader
    {
        public class ClipInfo
        {
            public double Duration;
            public double Framerate;
            public double StartTime;
            public DirectoryProperties.ShortcutType Type;
            public bool HasAudio;
        }

        private static readonly ConcurrentDictionary<string, ClipInfo> s_Known = new ConcurrentDictionary<string, ClipInfo>();

        /// <summary>Registers the clip's media information under its path.</summary>
        public static void AddClip(ClipModel clip, double duration, double framerate, double startTime, DirectoryProperties.ShortcutType type, bool hasAudio)
        {
            if (clip == null || string.IsNullOrEmpty(clip.Path))
                return;
            s_Known[clip.Path] = new ClipInfo { Duration = duration, Framerate = framerate, StartTime = startTime, Type = type, HasAudio = hasAudio };
        }
    }
}
