// Stand-in for the controls library's watcher of folders for new files (outside code): the folders are plain state.
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Controls
{
    public class FileNotificationService : IFileNotificationService
    {
        public List<string> WatchFolders { get; } = new List<string>();

        public void AddWatchFolder(string folder)
        {
            if (!WatchFolders.Contains(folder))
                WatchFolders.Add(folder);
        }
    }
}
