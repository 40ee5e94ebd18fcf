using System.Collections.Generic;
using System.Xml.Linq;
using Components.UI.Switcher;

namespace Components.UI.VideoControls
{
    public class TeeManager
    {
        /// <summary>The engine's tee mappings from its start-up configuration; null before it came.</summary>
        public static XElement Mappings { get; private set; }

        public static void SetMappings(XElement mappings)
        {
            Mappings = mappings;
        }

        /// <summary>Source of each (kind, target) mapping set so far.</summary>
        public Dictionary<(string Kind, string Target), string> Current { get; } = new Dictionary<(string, string), string>();

        public void SetAndSendMapping(string kind, TeeSource source, TeeSource target)
        {
            Current[(kind, target.Type + ":" + target.Index)] = source.Type + ":" + source.Index;
        }

        public void SetAndSendMapping(string kind, int source, int target)
        {
            Current[(kind, target.ToString())] = source.ToString();
        }
    }
}
