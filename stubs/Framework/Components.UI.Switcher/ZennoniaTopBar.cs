// Stand-in for the switcher library's default-branded top bar (outside code).

namespace Components.UI.Switcher
{
    public class ZennoniaTopBar : TopBar
    {
    }
}
