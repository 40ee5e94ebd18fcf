// Stand-in for the switcher library's source or target of a tee mapping (outside code).

namespace Components.UI.Switcher
{
    public class TeeSource
    {
    }
}
