// Stand-in for the config library's list of recently used paths (outside code).

namespace Components.UI.Config
{
    public class RecentPaths
    {
    }
}
