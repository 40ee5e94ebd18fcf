// Stand-in for the remote-capture library's full-frame preview workspace (outside code).
namespace Components.UI.RemoteCapture.Workspaces
{
    public class FullFrameWorkspace : WorkspaceBase
    {
    }
}
