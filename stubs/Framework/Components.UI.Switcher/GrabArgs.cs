// Stand-in for the switcher library's request to grab a still (outside code).

namespace Components.UI.Switcher
{
    public class GrabArgs : System.EventArgs
    {
    }
}
