using System.Windows.Controls;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// A monitor menu entry that names the source it selects, e.g. "program", "output3" or a
    /// switcher column's name.
    /// </summary>
    public class SourceMenuItem : MenuItem
    {
        public string InternalName { get; set; }
    }
}
