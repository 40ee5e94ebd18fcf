// Stand-in for the switcher library's compact surface main/ME bar (outside code).

namespace Components.UI.Switcher
{
    public class TcsMAMEBarViewModel
    {
    }
}
