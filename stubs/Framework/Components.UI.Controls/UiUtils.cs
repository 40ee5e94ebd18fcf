// Stand-in for the controls library's tree and popup helpers (outside code).
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Components.UI.Controls
{
    public static class UiUtils
    {
        /// <summary>The first element of type T below the parent in the visual tree; null when none is.</summary>
        public static T GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? GetVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The element of type T under the point of the root (or holding what is), null when none is.</summary>
        public static T GetVisualParentFromPoint<T>(Visual root, Point point) where T : DependencyObject
        {
            HitTestResult hit = VisualTreeHelper.HitTest(root, point);
            DependencyObject element = hit?.VisualHit;
            while (element != null && !(element is T))
                element = VisualTreeHelper.GetParent(element);
            return (T)element;
        }

        /// <summary>The nearest visual ancestor of type T; null when none is.</summary>
        public static T GetVisualParent<T>(DependencyObject element) where T : DependencyObject
        {
            element = element == null ? null : VisualTreeHelper.GetParent(element);
            while (element != null && !(element is T))
                element = VisualTreeHelper.GetParent(element);
            return (T)element;
        }

        /// <summary>The nearest logical ancestor of type T; null when none is.</summary>
        public static T GetLogicalParent<T>(DependencyObject element) where T : DependencyObject
        {
            element = element == null ? null : LogicalTreeHelper.GetParent(element);
            while (element != null && !(element is T))
                element = LogicalTreeHelper.GetParent(element);
            return (T)element;
        }

        /// <summary>Centres the window on the primary screen's working area.</summary>
        public static void CenterWindowOnPrimary(Window window)
        {
            Rect area = SystemParameters.WorkArea;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = area.Left + (area.Width - window.Width) / 2;
            window.Top = area.Top + (area.Height - window.Height) / 2;
        }

        /// <summary>The popup opens and closes with the toggle button, and unchecks it when it closes.</summary>
        public static void BindPopupToToggleButton(ToggleButton toggleButton, Popup popup)
        {
            if (BindingOperations.IsDataBound(popup, Popup.IsOpenProperty))
                return;
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = toggleButton, Mode = BindingMode.TwoWay });
        }

        /// <summary>Closes the popup holding the element.</summary>
        public static void CloseParentPopup<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is Popup))
                element = LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);
            if (element != null)
                ((Popup)element).IsOpen = false;
        }
    }
}
