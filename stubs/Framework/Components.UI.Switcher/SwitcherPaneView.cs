// Stand-in for the switcher library's view of the full switcher pane (outside code).
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public class SwitcherPaneView : UserControl
    {
    }
}
