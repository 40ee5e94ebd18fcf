// Stand-in for the remote-capture library's secondary-display screen (outside code): shows its workspace.
using System.Windows;
using System.Windows.Controls;
using Components.UI.RemoteCapture.Workspaces;

namespace Components.UI.RemoteCapture
{
    public class VGAScreen : ContentControl
    {
        public VGAScreen(Window owner)
        {
        }

        public WorkspaceBase Workspace
        {
            get { return Content as WorkspaceBase; }
            set { Content = value; }
        }
    }
}
