// Stand-in for the switcher library's list of mappable hardware inputs (outside code).

namespace Components.UI.Switcher
{
    public class HwInputList
    {
    }
}
