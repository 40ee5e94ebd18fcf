// Stand-in for the services library's switcher source contract (outside code).
using Components.UI.Services.Interfaces.Constants;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISource
    {
        string Title { get; }
        SourceCategory SourceCategory { get; }
        SourceUsage SourceUsage { get; }
    }
}
