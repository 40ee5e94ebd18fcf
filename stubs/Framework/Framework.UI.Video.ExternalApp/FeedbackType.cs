// Stand-in for the engine's feedback of captured external apps (outside code): where each app's caller
// regions are; plain state of this process (no engine reports here, so Sync, which reads its feedback, does nothing).
using System;
using System.Collections.Generic;

namespace Framework.UI.Video.ExternalApp
{
    public class FeedbackType
    {
        /// <summary>A captured app window and its caller regions.</summary>
        public class AppFeedback
        {
            /// <summary>A caller region in window coordinates; CallerIndex -1 is the whole app.</summary>
            public class CallerFeedback
            {
                public int CallerIndex { get; set; }
                public int Left { get; set; }
                public int Top { get; set; }
                public int Width { get; set; }
                public int Height { get; set; }
            }

            public IntPtr WindowHandle { get; set; }
            public List<CallerFeedback> Callers { get; } = new List<CallerFeedback>();
        }

        public FeedbackType(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<AppFeedback> Apps { get; } = new List<AppFeedback>();

        public void Sync()
        {
        }
    }
}
