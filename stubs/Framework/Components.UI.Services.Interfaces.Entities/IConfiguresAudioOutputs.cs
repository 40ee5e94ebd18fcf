// Stand-in for the services library's audio output configuration (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IConfiguresAudioOutputs
    {
    }
}
