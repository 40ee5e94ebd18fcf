// Stand-in for the switcher library's compact surface audio bar (outside code).

namespace Components.UI.Switcher
{
    public class TcsAudioBarViewModel
    {
    }
}
