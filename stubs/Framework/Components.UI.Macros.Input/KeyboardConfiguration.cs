// Stand-in for the macros library's keyboard configuration (outside code): plain state.
using System.Xml.Linq;

namespace Components.UI.Macros.Input
{
    public static class KeyboardConfiguration
    {
        /// <summary>The keyboard configuration file; null before the engine named one.</summary>
        public static string KeyboardCfgFilename { get; set; }

        /// <summary>The engine's input configuration the keyboard maps inputs by.</summary>
        public static XElement InputConfiguration { get; private set; }

        public static void SetInputConfiguration(XElement inputConfig)
        {
            InputConfiguration = inputConfig;
        }
    }
}
