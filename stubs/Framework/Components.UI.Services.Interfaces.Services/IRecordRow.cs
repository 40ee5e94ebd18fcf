// Stand-in for the services library's row of one recorder (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface IRecordRow
    {
    }
}
