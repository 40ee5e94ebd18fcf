// Stand-in for the controls library's desktop window manager helper (outside code).

namespace Components.UI.Controls
{
    public class DwmManager
    {
    }
}
