// Stand-in for the outside controls library's combo box of nested menu items (outside code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class HierarchicalCombo : ContentControl
    {
        private readonly MenuItem m_root = new MenuItem();
        private int m_selectedIndex = -1;
        private string m_superimposedLable;

        public HierarchicalCombo()
        {
            var menu = new Menu();
            menu.Items.Add(m_root);
            Content = menu;
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>The selectable entries (depth first), indexed as SelectedIndex.</summary>
        public MenuItem[] Items => Selectable().ToArray();

        /// <summary>Text shown instead of the selected item's header; null shows the item's own text.</summary>
        public string SuperimposedLable
        {
            get { return m_superimposedLable; }
            set { m_superimposedLable = value; UpdateHeader(); }
        }

        /// <summary>Index among the selectable items (depth first); -1 when none.</summary>
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                if (m_selectedIndex == value)
                    return;
                m_selectedIndex = value;
                UpdateHeader();
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public MenuItem SelectedItem
        {
            get
            {
                var items = Selectable().ToList();
                return m_selectedIndex >= 0 && m_selectedIndex < items.Count ? items[m_selectedIndex] : null;
            }
            set { SelectedIndex = value == null ? -1 : Selectable().ToList().IndexOf(value); }
        }

        public void Clear()
        {
            m_root.Items.Clear();
            m_selectedIndex = -1;
            UpdateHeader();
        }

        public MenuItem AddMenuItem(string name, object tag)
        {
            return AddMenuItem(name, m_root, tag);
        }

        public MenuItem AddMenuItem(string name, MenuItem parent, object tag)
        {
            var item = new MenuItem { Header = name, Tag = tag };
            item.Click += (s, e) => { SelectedIndex = Selectable().ToList().IndexOf(item); e.Handled = true; };
            parent.Items.Add(item);
            return item;
        }

        public MenuItem AddCategory(string name)
        {
            var item = new MenuItem { Header = name };
            m_root.Items.Add(item);
            return item;
        }

        public void AddSeperator()
        {
            m_root.Items.Add(new Separator());
        }

        /// <summary>Index of the first selectable item whose tag equals the value; -1 when none.</summary>
        public int FindValue(object value)
        {
            return Selectable().ToList().FindIndex(x => Equals(x.Tag, value));
        }

        private IEnumerable<MenuItem> Selectable(MenuItem parent = null)
        {
            foreach (var item in (parent ?? m_root).Items.OfType<MenuItem>())
            {
                if (item.Items.Count == 0 && item.Tag != null)
                    yield return item;
                foreach (var child in Selectable(item))
                    yield return child;
            }
        }

        private void UpdateHeader()
        {
            m_root.Header = m_superimposedLable ?? SelectedItem?.Header;
        }
    
        /// <summary>Whether an item's category is added to its tag (plain state here).</summary>
        public bool AddCategoryToItemTag { get; set; } = true;

        /// <summary>Number of selectable items.</summary>
        public int ItemsCount => Selectable().Count();

        /// <summary>An item whose tag is its name.</summary>
        public MenuItem AddMenuItem(string name)
        {
            return AddMenuItem(name, (object)name);
        }

        /// <summary>An item showing a color swatch.</summary>
        public MenuItem AddMenuItem(string name, MenuItem parent, ColorPack color, object tag)
        {
            var item = AddMenuItem(name, parent, tag);
            if (color != null)
                item.Icon = new System.Windows.Shapes.Rectangle { Width = 12, Height = 12, Fill = new System.Windows.Media.SolidColorBrush(color.Color) };
            return item;
        }

        /// <summary>An item that can or cannot be selected, optionally with a color swatch.</summary>
        public MenuItem AddMenuItem(string name, MenuItem parent, bool selectable, ColorPack color, object tag)
        {
            if (selectable)
                return AddMenuItem(name, parent, color, tag);
            var item = new MenuItem { Header = name, DataContext = tag };
            parent.Items.Add(item);
            return item;
        }

        /// <summary>An item under the category that does not change the selection (e.g. a check option).</summary>
        public MenuItem AddNonSelectableMenuItem(string name, MenuItem parent)
        {
            var item = new MenuItem { Header = name };
            parent.Items.Add(item);
            return item;
        }

        public void AddSeperator(MenuItem parent)
        {
            parent.Items.Add(new Separator());
        }

        public void ClearCategory(MenuItem category)
        {
            category?.Items.Clear();
        }
}
}
