// Stand-in for the switcher library's top bar of the live window (outside code).

namespace Components.UI.Switcher
{
    public class TopBar : System.Windows.Controls.UserControl
    {
    }
}
