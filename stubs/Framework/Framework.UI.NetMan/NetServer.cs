// Stand-in for the framework's network source server (outside code): the IP cameras added in the process.
using System.Collections.ObjectModel;

namespace Framework.UI.NetMan
{
    public class NetServer
    {
        public static NetServer g_instance = new NetServer();

        public ObservableCollection<object> IPCameras { get; } = new ObservableCollection<object>();

        public void RemoveIPCamera(object camera)
        {
            IPCameras.Remove(camera);
        }
    }
}
