// Stand-in for the controls library's configuration popup (outside code): a plain popup.
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    public class DoubleClickPopup : Popup
    {
    }
}
