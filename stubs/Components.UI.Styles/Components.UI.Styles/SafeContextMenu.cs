// Stand-in for the outside styles library's context menu (outside code).
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class SafeContextMenu : ContextMenu
    {
    }
}
