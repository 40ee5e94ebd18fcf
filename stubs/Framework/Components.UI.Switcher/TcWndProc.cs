// Stand-in for the switcher library's window message processing of the live window (outside code).
namespace Components.UI.Switcher
{
    public class TcWndProc
    {
        public bool CleanedUp { get; private set; }

        public void CleanUpForExit()
        {
            CleanedUp = true;
        }
    }
}
