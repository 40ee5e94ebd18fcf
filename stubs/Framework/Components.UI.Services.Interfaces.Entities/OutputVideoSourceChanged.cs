// Stand-in for the services library's change of an output's video source (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputVideoSourceChanged : System.EventArgs
    {
    }
}
