// Stand-in for the switcher library's request to configure an iso monitor (outside code).

namespace Components.UI.Switcher
{
    public class RequestIsoConfigArgs : System.EventArgs
    {
    }
}
