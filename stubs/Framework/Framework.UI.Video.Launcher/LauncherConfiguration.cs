// Stand-in for the launcher's configuration (sessions folders, session name) (outside code).

namespace Framework.UI.Video.Launcher
{
    public class LauncherConfiguration
    {
    }
}
