// Stand-in for the services library's output settings row (outside code).

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IOutputConfigRow
    {
    }
}
