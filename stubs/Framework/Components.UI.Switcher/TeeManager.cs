// Stand-in for the switcher library's router of sources to outputs (tees) (outside code).

namespace Components.UI.Switcher
{
    public class TeeManager
    {
    }
}
