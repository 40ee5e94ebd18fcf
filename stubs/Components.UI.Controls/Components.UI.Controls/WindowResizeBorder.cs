// Stand-in for the outside controls library's window resize border (outside code).
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class WindowResizeBorder : Control
    {
    }
}
