// Stand-in for the switcher library's workspace slot (outside code).

namespace Components.UI.Switcher
{
    public class Slot
    {
    }
}
