// Stand-in for the outside styles library's styled tab item (outside code).
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class OnyxTabItem : TabItem
    {
    }
}
