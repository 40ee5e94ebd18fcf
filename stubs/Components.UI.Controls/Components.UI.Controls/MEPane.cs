// Stand-in for the outside controls library's mix-effect pane: a pane around a tab control (outside code).
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class MEPane : ContentControl
    {
        public MEPane()
        {
            Content = ParentTabControl;
        }

        public TabControl ParentTabControl { get; } = new TabControl();
    }
}
