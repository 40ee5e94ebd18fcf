// Stand-in for the services library's modifier key change (outside code).

namespace Components.UI.Services.Interfaces.Services
{
    public class ModifierKeyChangedEventArgs : System.EventArgs
    {
    }
}
