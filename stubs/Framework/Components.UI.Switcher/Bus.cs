// Stand-in for the switcher library's bus (a switcher row that an output can show) (outside code).
namespace Components.UI.Switcher
{
    public class Bus
    {
        public Bus(string internalName, string displayName, Rows row, string shortcutName)
        {
            InternalName = internalName;
            DisplayName = displayName;
            Row = row;
            ShortcutName = shortcutName;
        }

        public string InternalName { get; }
        public string DisplayName { get; }
        public Rows Row { get; }
        public string ShortcutName { get; }
    }
}
