// Stand-in for the switcher library's launcher of programs by shortcut (outside code).

namespace Components.UI.Switcher
{
    public class LaunchExeAgent
    {
    }
}
