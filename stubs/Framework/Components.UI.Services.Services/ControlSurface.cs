// Stand-in for the services library's control surface state (modifier keys) (outside code).

namespace Components.UI.Services.Services
{
    public class ControlSurface
    {
    }
}
