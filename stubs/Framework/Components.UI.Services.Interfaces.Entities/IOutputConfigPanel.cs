// Stand-in for the services library's output settings panel (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IOutputConfigPanel
    {
    }
}
