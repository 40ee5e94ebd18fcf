// Stand-in for the switcher library's request to configure a column (outside code).

namespace Components.UI.Switcher
{
    public class RequestConfigArgs : System.EventArgs
    {
    }
}
