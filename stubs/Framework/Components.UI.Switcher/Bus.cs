// Stand-in for the switcher library's bus (a switcher row that an output can show) (outside code).
namespace Components.UI.Switcher
{
    public class Bus
    {
        public Bus(string internalName, string displayName, Rows row, string switcherXmlName)
        {
            InternalName = internalName;
            DisplayName = displayName;
            Row = row;
            SwitcherXmlName = switcherXmlName;
        }

        public string InternalName { get; }
        public string DisplayName { get; }
        public Rows Row { get; }
        /// <summary>The bus's name in the switcher's XML ("program_clean", ...).</summary>
        public string SwitcherXmlName { get; }
    }
}
