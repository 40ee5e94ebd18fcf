// Stand-in for the shortcuts library's feed of VU meters to a control surface (outside code).

namespace Components.UI.Shortcuts
{
    public class VUMeterToCS
    {
    }
}
