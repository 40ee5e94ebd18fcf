// Stand-in for the services library's interface of the live window (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface ITCHDLiveService
    {
    }
}
