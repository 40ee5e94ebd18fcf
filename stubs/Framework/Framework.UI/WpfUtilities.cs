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

        /// <summary>The element's logical descendants of the type, depth first.</summary>
        public static System.Collections.Generic.IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (!(child is DependencyObject element))
                    continue;
                if (element is T found)
                    yield return found;
                foreach (var descendant in FindLogicalChildren<T>(element))
                    yield return descendant;
            }
        }

        /// <summary>The nearest visual ancestor of the type; null when there is none.</summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            for (var parent = child == null ? null : System.Windows.Media.VisualTreeHelper.GetParent(child); parent != null; parent = System.Windows.Media.VisualTreeHelper.GetParent(parent))
            {
                if (parent is T found)
                    return found;
            }
            return null;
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
    
        /// <summary>Cultures the interface may be shown in, added with AddCulture.</summary>
        public static System.Collections.Generic.List<string> AddedCultures { get; } = new System.Collections.Generic.List<string>();

        public static void AddCulture(string name)
        {
            if (!AddedCultures.Contains(name))
                AddedCultures.Add(name);
        }
}
}
