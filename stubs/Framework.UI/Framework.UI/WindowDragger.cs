// Stand-in for the framework's window dragger (outside code): dragging it moves its window.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Framework.UI
{
    public class WindowDragger : Border
    {
        public WindowDragger()
        {
            Background = System.Windows.Media.Brushes.Transparent;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Window.GetWindow(this)?.DragMove();
        }
    }
}
