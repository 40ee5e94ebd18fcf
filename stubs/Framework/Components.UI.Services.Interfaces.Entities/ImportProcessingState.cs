// Stand-in for the services library's states of an import (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public enum ImportProcessingState
    {
    }
}
