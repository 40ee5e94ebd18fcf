// Stand-in for the switcher library's kinds of switcher (outside code).
namespace Components.UI.Switcher.Interfaces.Constants
{
    public enum SwitcherType
    {
        HD
    }
}
