// Stand-in for the shortcuts library's manager of delegates (outside code).

namespace Components.UI.Shortcuts
{
    public class DelegateManager
    {
    }
}
