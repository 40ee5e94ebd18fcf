// Stand-in for the outside styles library's styled expander (outside code).
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class AdvancedExpander : Expander
    {
    }
}
