// Stand-in for the switcher library's switcher (outside code).

namespace Components.UI.Switcher
{
    public static class Switcher
    {
    }
}
