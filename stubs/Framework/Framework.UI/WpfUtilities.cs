// Stand-in for the framework's WPF helpers (outside code).
using System.Windows;
using System.Windows.Input;

namespace Framework.UI
{
    public static class WpfUtilities
    {
        /// <summary>The element's visual descendants of the type, depth first.</summary>
        public static System.Collections.Generic.IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                    yield return found;
                foreach (var descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetParent")]
        private static extern System.IntPtr NativeGetParent(System.IntPtr hWnd);

        /// <summary>The window's parent or owner window, IntPtr.Zero when it has none.</summary>
        public static System.IntPtr GetParent(System.IntPtr hWnd)
        {
            return NativeGetParent(hWnd);
        }

        public static void FocusElement(UIElement element)
        {
            if (element == null)
                return;
            element.Focus();
            Keyboard.Focus(element);
        }
    }
}
