// Stand-in for the record library's still-grab settings panel (outside code).
using System.Windows.Controls;

namespace Components.UI.Record
{
    public class GrabConfig : UserControl
    {
    }
}
