// Stand-in for the switcher library's output signal format (outside code).

namespace Components.UI.Switcher
{
    public struct ConnectionFormat
    {
    }
}
