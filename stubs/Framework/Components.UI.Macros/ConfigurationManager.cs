// Stand-in for the macro library's configuration (outside code): the favourite macros and the controllers
// (devices and groups with their macros) are plain lists, empty until filled in this process.
using System;
using System.Collections.Generic;

namespace Components.UI.Macros
{
    public static class ConfigurationManager
    {
        /// <summary>A macro, a group or a device with its macros.</summary>
        public class Element
        {
            public Guid Identifier { get; set; } = Guid.NewGuid();
            public string Name { get; set; }
            public ElementType Type { get; set; }
            public List<Element> Children { get; } = new List<Element>();
        }

        public static List<Element> Favorites { get; } = new List<Element>();

        public static List<Element> Controllers { get; } = new List<Element>();

        private static bool s_IsRecording;
        private static bool s_IsPlaying;

        /// <summary>Raised when IsRecording or IsPlaying changes.</summary>
        public static event EventHandler StateChanged;

        public static bool IsRecording
        {
            get { return s_IsRecording; }
            set { if (s_IsRecording != value) { s_IsRecording = value; StateChanged?.Invoke(null, EventArgs.Empty); } }
        }

        public static bool IsPlaying
        {
            get { return s_IsPlaying; }
            set { if (s_IsPlaying != value) { s_IsPlaying = value; StateChanged?.Invoke(null, EventArgs.Empty); } }
        }
    }
}
