// Stand-in for the outside controls library's text box that selects its text when clicked (outside code).
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public class ClickSelectTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            SelectAll();
        }
    }
}
