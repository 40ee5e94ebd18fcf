// Stand-in for the switcher library's base of a manager of iso monitor layouts (outside code).

namespace Components.UI.Switcher
{
    public class IsoManager
    {
    }
}
