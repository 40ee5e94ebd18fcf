// Stand-in for the framework's popup dragger (outside code): dragging it moves the popup it sits in.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Framework.UI
{
    public class PopupDragger : Thumb
    {
        public PopupDragger()
        {
            Opacity = 0;
            DragDelta += (s, e) =>
            {
                DependencyObject p = this;
                while (p != null && !(p is Popup))
                    p = LogicalTreeHelper.GetParent(p) ?? System.Windows.Media.VisualTreeHelper.GetParent(p);
                if (p is Popup popup)
                {
                    popup.HorizontalOffset += e.HorizontalChange;
                    popup.VerticalOffset += e.VerticalChange;
                }
            };
        }
    }
}
