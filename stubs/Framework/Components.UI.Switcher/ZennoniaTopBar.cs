// Stand-in for the switcher library's default-branded top bar (outside code).
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public class ZennoniaTopBar : TopBar
    {
        /// <summary>The menu item of the tally watermark option (hidden unless enabled).</summary>
        public MenuItem TallyWatermarkSwitching { get; } = new MenuItem { Visibility = System.Windows.Visibility.Collapsed };
    }
}
