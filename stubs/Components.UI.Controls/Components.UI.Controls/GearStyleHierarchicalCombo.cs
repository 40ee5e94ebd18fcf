// Stand-in for the outside controls library's gear-styled hierarchical check menu (outside code).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class GearStyleHierarchicalCombo : ContentControl
    {
        public GearStyleHierarchicalCombo()
        {
            Combo = new HierarchicalCombo();
            // Clicking a source entry toggles its check mark.
            Combo.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(OnItemClick), true);
            Combo.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            Combo.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            Content = Combo;
        }

        /// <summary>The menu whose entries (with their check marks) are the choices.</summary>
        public HierarchicalCombo Combo { get; }

        /// <summary>Raised when an entry of the menu is checked or unchecked.</summary>
        public event EventHandler ChecksChanged;

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            if (item != null && item.Tag != null && item.Items.Count == 0)
                item.IsChecked = !item.IsChecked;
        }

        private void OnItemCheckChanged(object sender, RoutedEventArgs e)
        {
            ChecksChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
