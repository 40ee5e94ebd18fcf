// Stand-in for the outside config library's performance gauges pane (outside code); it has no gauges
// until told it is valid.
using System.Windows.Controls;

namespace Components.UI.Config
{
    public class PerformanceGaugePane : UserControl
    {
        public bool IsValid { get; set; }
    }
}
