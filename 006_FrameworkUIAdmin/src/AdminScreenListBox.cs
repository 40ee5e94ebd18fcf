/*
 * A WPF list box for admin screens that keeps track of one selected item, driven by the keyboard
 * through the Select methods and by the mouse through hovering. Every selection change goes
 * through ProcessNewIndex, which skips disabled items and keeps IsSelected in step with
 * SelectedIndex. Populate swaps a product-name placeholder in string items for the configured
 * name, then selects the first item and refreshes layout. A mouse-down on an item or a call to
 * ExecuteCurrentItem raises ItemClicked with the item's text and index.
 */
using Framework.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Framework.UI.Admin
{
    public class AdminScreenListBox : ListBox, IKeyboardSelectable
    {
        /// <summary>
        /// Placeholder that Populate() swaps for ProductConfigRetriever.ProductName inside string
        /// item contents.
        /// </summary>
        public const string ProductWildcard = @"%PRODUCT%";
        /// <summary>
        /// Shared by all instances and set once by the static constructor; it stays null when there
        /// is no running Application or when running in the designer.
        /// </summary>
        protected static ProductConfig m_ProductConfig;

        public AdminScreenListBox()
        {
            IgnoreInput = false;
            MaxHeight = 800;
        }

        /// <summary>
        /// The early return keeps the designer and non-WPF hosts from calling
        /// ProductConfigRetriever.
        /// </summary>
        static AdminScreenListBox()
        {
            if (Application.Current == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow)) return;
            
            m_ProductConfig = ProductConfigRetriever.GetProductConfig();
        }

        public virtual int GetDefaultIndex()
        {
            return 0;
        }

        /// <summary>
        /// When true, mouse movement no longer changes the selection, though OnMouseMove still
        /// records the pointer position.
        /// </summary>
        public bool IgnoreInput { get; set; }

        /// <summary>
        /// True only while SelectedIndex points at an existing item; set by ProcessNewIndex and
        /// OnMouseMove.
        /// </summary>
        public bool IsSelected { get; set; }
        public bool HandlesHorizontalKeyboard { get { return false; } }
        public virtual event EventHandler<ItemEventArgs> ItemClicked;

        /// <summary>
        /// Only items whose Content is a string are rewritten, and any replaced placeholder stays
        /// replaced, so a second call has nothing left to swap.
        /// </summary>
        public virtual void Populate()
        {
            foreach (ListBoxItem item in Items)
            {
                if (item.Content is string)
                    item.Content = ((string)item.Content).Replace(ProductWildcard, ProductConfigRetriever.ProductName);
            }

            SelectFirst();
            UpdateLayout();
        }

        /// <summary>
        /// In this class the path, path-list and drive overloads ignore their arguments and only
        /// reset the selection and layout; being virtual, derived lists can fill Items first.
        /// </summary>
        public virtual void Populate(string path)
        {
            SelectFirst();
            UpdateLayout();
        }

        public virtual void Populate(IEnumerable<string> paths)
        {
            SelectFirst();
            UpdateLayout();
        }

        public virtual void Populate(char driveA, char driveB)
        {
            SelectFirst();
            UpdateLayout();
        }

        /// <summary>
        /// Position from the previous mouse move, relative to this list; it starts at (0,0).
        /// </summary>
        Point Last_MousePos = new Point(0, 0);
        /// <summary>
        /// A move with no change in position does nothing: last (10,20) and current (10,20) give a
        /// difference of (0,0), so the hovered item is not reselected. If several items report
        /// IsMouseOver, the last one in Items wins.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point CurrentMousePos = e.MouseDevice.GetPosition(this);
            Point LastAndCurrentDiff = new Point(Last_MousePos.X - CurrentMousePos.X, Last_MousePos.Y - CurrentMousePos.Y);
            Last_MousePos = CurrentMousePos;

            if (!IgnoreInput)
            {
                if (LastAndCurrentDiff.X != 0 || LastAndCurrentDiff.Y != 0)
                {
                    foreach (ListBoxItem item in Items)
                    {
                        if (item.IsMouseOver)
                        {
                            this.SelectedItem = item;
                            this.IsSelected = (this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count);
                        }
                    }
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Meant to be hooked to each item's mouse-down event. Name is null when the item's content
        /// is not a string, and index is -1 when the sender is not in Items. Marking the event
        /// handled stops it from routing further, even when nobody listens to ItemClicked.
        /// </summary>
        public virtual void ListBoxItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ItemClicked != null)
            {
                var selectedItemName = (sender as ListBoxItem)?.Content as string;
                var selectedItemIndex = Items.IndexOf(sender as ListBoxItem);
                ItemClicked(this, new ItemEventArgs(selectedItemName, selectedItemIndex));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Raises ItemClicked for the current selection with the same arguments a click would give;
        /// it does nothing when nothing is selected or nobody listens.
        /// </summary>
        public virtual void ExecuteCurrentItem()
        {
            if (SelectedItem != null && ItemClicked != null)
            {
                var selectedItemName = (SelectedItem as ListBoxItem)?.Content as string;
                var selectedItemIndex = SelectedIndex;
                ItemClicked(this, new ItemEventArgs(selectedItemName, selectedItemIndex));
            }
        }

        /// <summary>
        /// Matches only items whose type is exactly ListBoxItem, so derived item types and plain
        /// data items never count, and the text must match exactly, case included.
        /// </summary>
        public bool ContainsItem(string itemName)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].GetType() == typeof(ListBoxItem))
                {
                    if (((Items[i] as ListBoxItem)?.Content as string) == itemName)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// From no selection (-1), SelectNext asks for index 0. Past the last item the index is out
        /// of range, so the selection is cleared rather than wrapping.
        /// </summary>
        public virtual bool SelectNext()
        {
            int newIndex = this.SelectedIndex + 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectPrevious()
        {
            int newIndex = this.SelectedIndex - 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectFirst()
        {
            int newIndex = 0;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SelectLast()
        {
            int newIndex = this.Items.Count - 1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool Deselect()
        {
            int newIndex = -1;
            return ProcessNewIndex(newIndex);
        }

        public virtual bool SetIndex(int newIndex)
        {
            return ProcessNewIndex(newIndex);
        }

        /// <summary>
        /// Example: four items, item 1 disabled, current index 0, SelectNext asks for 1. The step
        /// is +1 because 1 is not below 0; index 1 is disabled and 1+1+1=3 is not above 4, so the
        /// index moves to 2. If item 2 is enabled the loop stops and the method returns true.
        /// </summary>
        protected bool ProcessNewIndex(int newIndex)
        {
            this.IsSelected = (newIndex >= 0 && newIndex < this.Items.Count);
            if (IsSelected)
            {
                int startIncrement = 1;
                // The step follows the direction of travel, so SelectPrevious also steps backward
                // past disabled items.
                if (newIndex < this.SelectedIndex)
                {
                    startIncrement = -1;
                }

                this.SelectedIndex = newIndex;
                while (this.SelectedItem != null && this.SelectedItem is FrameworkElement &&
                        !((FrameworkElement) this.SelectedItem).IsEnabled)
                {
                    // Moving forward off the last item clears the selection. Moving backward,
                    // setting -1 leaves SelectedItem null, which also ends the loop.
                    if (this.SelectedIndex + startIncrement + 1 > this.Items.Count)
                    {
                        this.SelectedIndex = -1;
                        break;
                    }

                    this.SelectedIndex += startIncrement;
                }
            }
            else
            {
                this.SelectedIndex = -1;
            }

            // The range test uses the requested index, while SelectedItem reflects the skipping
            // above, so true means a valid index was asked for and an item ended up selected.
            this.IsSelected = (newIndex >= 0 && newIndex < this.Items.Count && this.SelectedItem != null);
            return IsSelected;
        }
    }
}
