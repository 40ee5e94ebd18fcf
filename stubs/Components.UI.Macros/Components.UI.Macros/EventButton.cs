// Stand-in for the macros library's button that picks a macro event (outside code).
using System.Windows.Controls;

namespace Components.UI.Macros
{
    public class EventButton : Button
    {
    }
}
