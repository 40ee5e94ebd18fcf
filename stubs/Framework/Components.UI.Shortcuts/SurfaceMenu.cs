// Stand-in for the shortcuts library's menus of a control surface's display (outside code).
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class SurfaceMenu
    {
        public List<object> Menus { get; } = new List<object>();
    }

    /// <summary>A surface menu of audio sources.</summary>
    public class AudioMenu
    {
        public System.Collections.IList AudioSourceControllers { get; set; }
    }

    /// <summary>A surface menu of video sources.</summary>
    public class VideoMenu
    {
        public System.Collections.IList VideoSourceControllers { get; set; }
    }
}
