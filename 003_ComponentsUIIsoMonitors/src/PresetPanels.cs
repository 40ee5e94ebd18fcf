using System.Windows.Controls;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// The PTZ presets area of the input settings' PTZ tab.
    /// </summary>
    public class PTZPresetsPanel : UserControl
    {
    }

    /// <summary>
    /// The composition presets area of the input settings' PTZ tab.
    /// </summary>
    public class CompPresetPanel : UserControl
    {
    }
}
