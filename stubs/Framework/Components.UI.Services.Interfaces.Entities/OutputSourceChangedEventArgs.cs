// Stand-in for the services library's change of an output's source (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputSourceChangedEventArgs : System.EventArgs
    {
    }
}
