// Stand-in for the services library's row of output settings (outside code).
namespace Components.UI.Services.Interfaces.Entities
{
    public interface IOutputConfigRow
    {
    }
}
