// Stand-in for the switcher library's autoplay processing (outside code).

namespace Components.UI.Switcher
{
    public class ProcessAutoPlay
    {
    }
}
