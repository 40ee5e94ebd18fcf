// Stand-in for the remote-capture library's workspace (outside code): a layout of previews; its Tag is its
// index among the layouts.
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    public class WorkspaceBase : UserControl
    {
        /// <summary>True when it shows on the primary display.</summary>
        public bool IsPrimaryWorkspace { get; set; }
        public bool IsSelected { get; set; }
    }
}
