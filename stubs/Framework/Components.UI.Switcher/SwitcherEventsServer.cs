// Stand-in for the switcher library's server of switcher events (outside code).

namespace Components.UI.Switcher
{
    public class SwitcherEventsServer
    {
    }
}
