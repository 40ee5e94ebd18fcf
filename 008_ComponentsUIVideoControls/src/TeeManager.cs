using System.Xml.Linq;
using Components.UI.Switcher;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The audio and video tee routing. The engine keeps and applies the mappings (the engine's work, not rebuilt
    /// here), so nothing is kept in this process.
    /// </summary>
    public class TeeManager
    {
        public static void SetMappings(XElement mappings)
        {
        }

        public void SetAndSendMapping(string kind, TeeSource source, TeeSource target)
        {
        }

        public void SetAndSendMapping(string kind, int source, int target)
        {
        }
    }
}
