// Stand-in for the services library's watcher of folders for new files (outside code).
namespace Components.UI.Services.Interfaces.Services
{
    public interface IFileNotificationService
    {
        void AddWatchFolder(string folder);
    }
}
