// Stand-in for the switcher library's video source of an output (outside code).

namespace Components.UI.Switcher
{
    public class Source
    {
    }
}
