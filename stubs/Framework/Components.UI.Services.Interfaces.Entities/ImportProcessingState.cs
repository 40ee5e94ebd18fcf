// Stand-in for the services library's states of a media import (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public enum ImportProcessingState
    {
        None,
        Queued,
        Complete,
        Failed,
        Cancelled
    }
}
