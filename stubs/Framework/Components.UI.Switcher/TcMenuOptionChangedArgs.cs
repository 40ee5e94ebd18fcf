// Stand-in for the switcher library's top bar menu option change (outside code).

namespace Components.UI.Switcher
{
    public class TcMenuOptionChangedArgs : System.EventArgs
    {
    }
}
