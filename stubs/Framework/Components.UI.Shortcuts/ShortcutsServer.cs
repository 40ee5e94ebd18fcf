// Stand-in for the shortcuts library's web server side (outside code): the page text of one shortcut state.
using System.Xml.Linq;

namespace Components.UI.Shortcuts
{
    public static class ShortcutsServer
    {
        /// <summary>&lt;state name value sender/&gt; for the state.</summary>
        public static string GenerateShortcutStateTag(FeedbackEventArgs state)
        {
            return new XElement("state",
                new XAttribute("name", state.ShortcutName ?? string.Empty),
                new XAttribute("value", state.Value ?? string.Empty),
                new XAttribute("sender", state.SenderName ?? string.Empty)).ToString();
        }
    }
}
