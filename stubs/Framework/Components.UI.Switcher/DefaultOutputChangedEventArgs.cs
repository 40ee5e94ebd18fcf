// Stand-in for the switcher library's default output change (outside code).

namespace Components.UI.Switcher
{
    public class DefaultOutputChangedEventArgs : System.EventArgs
    {
    }
}
