// Stand-in for the switcher library's Lorvolin-branded top bar (outside code).

namespace Components.UI.Switcher
{
    public class LorvolinTopBar : TopBar
    {
    }
}
