// Stand-in for the outside styles library's styled button (outside code).
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class OnyxButton : Button
    {
    }
}
