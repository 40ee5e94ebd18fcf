// Stand-in for the framework's toggle button whose clicks can be monitored (outside code).
using System.Windows.Controls.Primitives;

namespace Framework.UI.Controls
{
    public class MonitoredToggleButton : ToggleButton
    {
        /// <summary>Whether its toggles are reported to the monitor.</summary>
        public bool ToggleMonitored { get; set; }
    }
}
