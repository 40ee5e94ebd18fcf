// Stand-in for the outside styles library's tab item of the live window's lower tab bar (outside code).
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class OnyxLowerTabItem : TabItem
    {
    }
}
