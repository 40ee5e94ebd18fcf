// Stand-in for the services library's change of an output's audio source (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public class OutputAudioSourceEventArgs : System.EventArgs
    {
    }
}
