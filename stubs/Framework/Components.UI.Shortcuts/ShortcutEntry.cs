// Stand-in for the shortcut state configuration's entry (outside code): plain state.
namespace Components.UI.Shortcuts
{
    public class ShortcutEntry
    {
        public string Name { get; set; }
        public string Sender { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
    }
}
