// Stand-in for the outside controls library's tab control (outside code).
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class NormalizedTabControl : TabControl
    {
        /// <summary>Corner radius of the tab border.</summary>
        public double BorderCornerSize { get; set; }

        /// <summary>Padding around each tab header.</summary>
        public System.Windows.Thickness ItemPadding { get; set; }

        /// <summary>True while the control rearranges its tabs to show them all (never in this stand-in).</summary>
        public bool IsNormalizing { get; private set; }
    }
}
