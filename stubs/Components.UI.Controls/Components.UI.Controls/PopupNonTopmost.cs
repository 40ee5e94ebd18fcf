// Stand-in for the outside controls library's popup that does not stay above other windows (outside code).
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    public class PopupNonTopmost : Popup
    {
    }
}
