using Components.UI.DDR.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.WindowedControls;
using System.Windows.Automation.Peers;
using System.Windows.Input;

namespace Components.UI.DDR
{
    /// <summary>
    /// Wrap panel whose items are a mix of clip tiles and bound transitions. Tiles are placed by
    /// their DisplayIndex rather than their list index, so a transition takes no grid cell of its
    /// own and is drawn over the seam between two tiles.
    /// </summary>
    public class DDRItemsPanel : VirtualizingWrapPanel
    {
        const int TransitionIconWidth = 62;
        const int TransitionIconHeight = 40;
        const int TransitionZIndex = 10000;

        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded size gives no width to wrap against, so nothing is measured and an
            // empty size is reported.
            if (availableSize.Width == double.PositiveInfinity ||
                availableSize.Height == double.PositiveInfinity)
                return Size.Empty;

            return Arrange(availableSize, true);
        }

        /// <summary>
        /// Called when a new child item has been created and added to the InternalChildren list.
        /// Implementation will create and add new item.
        /// </summary>
        protected override void PrepareNewChild(UIElement child, int itemIndex, int cols)
        {
            // Indices outside the item list, or containers that are not FrameworkElements, are
            // left as the generator made them.
            if (itemIndex < 0 || itemIndex >= _itemsControl.Items.Count || !(child is FrameworkElement))
                return;

            ClipModel cm = _itemsControl.Items[itemIndex] as ClipModel;
            if (cm == null)
                return;

            // Regular tiles keep the base sizing and stay at z-order 0, so any transition drawn
            // later sits above them.
            if (!cm.IsBoundTransition)
            {
                base.PrepareNewChild(child, itemIndex, cols);
                Panel.SetZIndex(child, 0);
            }
            else
            {
                (child as FrameworkElement).Width = TransitionIconWidth;
                (child as FrameworkElement).Height = TransitionIconHeight;
                // The transition is measured at its fixed icon size before it is arranged, so the
                // arrange pass works from that size rather than the tile size.
                child.Measure(new Size(TransitionIconWidth, TransitionIconHeight));
                // Transition clips should overlap clips so we need to position them relative to the previous clip 
                ArrangeChild(child, TilesPadding, Margin, ItemWidth, ItemHeight, cols, itemIndex, ItemWidth / 2.0, -1.0 * TransitionIconHeight / 2.0);
                // The high z-order keeps the icon above both neighbouring tiles it overlaps.
                Panel.SetZIndex(child, TransitionZIndex);
            }
        }

        protected override Rect GetItemBoundRect(double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset = 0, double yoffset = 0)
        {
            // Indices past the end of the list fall back to plain grid placement.
            if (_itemsControl.Items.Count <= itemIndex)
                return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, itemIndex, xoffset, yoffset);

            ClipModel cm = _itemsControl.Items[itemIndex] as ClipModel;
            if (cm == null)
                return new Rect(0, 0, itemWidth, itemHeight);

            if (!cm.IsBoundTransition)
            {
                // DisplayIndex is 1-based, so subtracting one gives the grid cell. With 4 columns,
                // DisplayIndex 6 maps to cell 5, which is row 1, column 1.
                return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, cm.DisplayIndex - 1, xoffset, yoffset);
            }
            else
            {
                // A transition takes the cell of the clip before it, shifted right by half a tile
                // and up by half the icon height. It then straddles that clip's right edge.
                return base.GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight,
                    cols, cm.DisplayIndex - 1, ItemWidth / 2.0, -1.0 * TransitionIconHeight / 2.0);
            }
        }

        /// <summary>
        /// When HoldOn is true, don't arrange IN ANY WAY.  This prevents unnecessary flashing
        /// </summary>
        protected override Size Arrange(Size givenSize, bool measure)
        {
            // Returning the given size unchanged keeps the current layout while a multi-step
            // selection change is under way.
            if (this.HoldOn)
            {
                return givenSize;
            }
            else
            {
                return base.Arrange(givenSize, measure);
            }
        }

        /// <summary>
        /// This path skips the HoldOn check, so callers can force a layout pass even while layout
        /// is held.
        /// </summary>
        protected override Size ForceArrange(Size givenSize, bool measure)
        {
            return base.Arrange(givenSize, measure);
        }

        /// <summary>
        /// When HoldOn is true, don't arrange IN ANY WAY.  This prevents unnecessary flashing
        /// </summary>
        public override void ArrangeChildren()
        {
            // The HoldOn check here and in Arrange must stay in step, or held layout would still
            // move children.
            if (_itemsControl is null || this.HoldOn)
                return;

            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            double tilesPadding = TilesPadding;
            ItemsControl itemsControl = _itemsControl;
            int cols = GetColumnsCount();

            // The null branch cannot run after the guard above, so the count always comes from the
            // items control.
            int countOfItemsInControl = itemsControl is null ? InternalChildren.Count : itemsControl.Items.Count;
            int regularItemNum = 0;

            var generator = this._generator.GetItemContainerGeneratorForPanel(this);
            for (int i = 0; i < countOfItemsInControl; i++)
            {
                ContentControl itemContainer = generator.ContainerFromIndex(i) as ContentControl;
                // Only containers that currently show the item at this index are arranged, which
                // skips recycled containers still holding stale content.
                if (itemContainer != null && _itemsControl.Items[i] == itemContainer.Content)
                {
                    ClipModel cm = _itemsControl.Items[i] as ClipModel;
                    if (cm != null)
                    {
                        if (cm.IsBoundTransition)
                        {
                            // Size, measure and z-order are set only when the size differs, to
                            // avoid a remeasure on every pass.
                            if (itemContainer.Width != TransitionIconWidth || itemContainer.Height != TransitionIconHeight)
                            {
                                itemContainer.Width = TransitionIconWidth;
                                itemContainer.Height = TransitionIconHeight;
                                itemContainer.Measure(new System.Windows.Size(TransitionIconWidth, TransitionIconHeight));
                                Panel.SetZIndex(itemContainer, TransitionZIndex);
                            }
                            // Transition clips should overlap clips so we need to position them relative to the previous clip 
                            ArrangeChild(itemContainer, tilesPadding, Margin, itemWidth, itemHeight, cols, i, itemWidth / 2.0, -1.0 * TransitionIconHeight / 2.0);
                            // Transitions do not add to regularItemNum.
                            continue;
                        }

                        if (itemContainer.Width != itemWidth || itemContainer.Height != itemHeight)
                        {
                            itemContainer.Width = itemWidth;
                            itemContainer.Height = itemHeight;
                            itemContainer.Measure(new System.Windows.Size(itemWidth, itemHeight));
                            Panel.SetZIndex(itemContainer, 0);
                        }
                        ArrangeChild(itemContainer, tilesPadding, Margin, itemWidth, itemHeight, cols, i, 0, 0);
                        ++regularItemNum;
                    }
                }
            }
        }

        /// <summary>
        /// Get the list index for the given display index, starting at the given list index
        /// </summary>
        /// <param name="displayIndex">The display index to find</param>
        /// <param name="startListIndex">The list index in the underlying list to start searching from</param>
        /// <returns>returns -1 if no list index found, otherwise returns the list index.</returns>
        private int GetListIndex(int displayIndex, int startListIndex = 0)
        {
            // An empty list returns 0 rather than -1.
            int listCount = _itemsControl.Items.Count;
            if (listCount < 1)
                return 0;

            for (int i = startListIndex; i < listCount; i++)
            {
                ClipModel cm = _itemsControl.Items[i] as ClipModel;
                if (cm != null)
                {
                    // Transitions never match, because the search targets the regular clip whose
                    // 1-based DisplayIndex equals displayIndex + 1.
                    if (!cm.IsBoundTransition && cm.DisplayIndex == displayIndex + 1)
                        return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Calculate the maximum number of items we can show at once
        /// </summary>
        /// <returns></returns>
        protected override int CountOfVisibleItems()
        {
            int listCount = _itemsControl.Items.Count;
            if (listCount < 1)
                return 0;

            // This relies on the last item's DisplayIndex being the count of regular tiles. That
            // holds when the list ends with a regular clip.
            ClipModel lastItem = _itemsControl.Items[listCount - 1] as ClipModel;
            if (lastItem != null)
                return lastItem.DisplayIndex;

            return 0;
        }

        /// <summary>
        /// Calculate the list index of the first item to show based on the amount we are scrolled down
        /// </summary>
        /// <param name="offset">Amount to account for panel scroll</param>
        /// <param name="cols">Number of columns that fit in the panel</param>
        /// <returns>the list index of the first item to show</returns>
        protected override int CalculateFirstVisibleIndex(double offset, int cols)
        {
            // The base class works in display positions, which are converted here to the list
            // index that includes transitions.
            int displayIndex = base.CalculateFirstVisibleIndex(offset, cols);
            return GetListIndex(displayIndex);
        }

        /// <summary>
        /// Get the number of items to visible in the viewport from the given starting point
        /// </summary>
        /// <param name="index">The starting point to calculate number of items visible</param>
        /// <param name="visibleLines">The lines worth of items that are visible</param>
        /// <param name="cols">Number of columns to show items in 1 line</param>
        /// <returns>The number we can show from the index given</returns>
        protected override int CountOfVisibleItems(int index, int visibleLines, int cols)
        {
            // Every item is reported as visible, so virtualization realises the whole list.
            return _itemsControl.Items.Count;
        }

        /// <summary>
        /// Calculate the offset position based on the given list index
        /// </summary>
        /// <param name="index"></param>
        internal void ScrollToItemIndex(int index)
        {
            if (HoldOn)
                return;

            if (index < 0 || index >= _itemsControl.Items.Count)
                return;

            // Calculate the position of the item
            ClipModel cm = _itemsControl.Items[index] as ClipModel;
            // Scrolling is computed from the grid cell, so a transition scrolls to the row of its
            // preceding clip.
            if (cm != null)
                index = cm.DisplayIndex - 1;
            else
                index = 0;

            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            double tilesPadding = TilesPadding;
            Thickness margin = this.Margin;
            double offset = VerticalOffset;
            int cols = GetColumnsCount();

            // calculate item's position
            var offsetInner = tilesPadding + margin.Top + (itemHeight + tilesPadding) * (index / cols);

            // calculate viewport
            var viewportDetalization = itemHeight + tilesPadding;

            // compare if item less than current top of viewport:
            if (offsetInner - offset < 0)
            {
                // Scrolls up so the item's row is at the top, leaving one padding gap above it.
                SetVerticalOffset(offsetInner - (tilesPadding));
                return;
            }

            // checking if item greater than view port bottom:
            if (offsetInner + viewportDetalization - offset > this.RenderSize.Height)
                SetVerticalOffset(offsetInner - this.RenderSize.Height + viewportDetalization);
        }

        protected override int GetAboveIndex(int index)
        {
            int cols = GetColumnsCount();
            // Items in the first list positions have no row above. This compares list indices
            // against the column count.
            if (index < cols)
                return -1;

            int normalCount = 0;
            int i = index;
            // Walks back over exactly cols regular clips, skipping transitions, to land one row
            // up. With 3 columns and one transition between, that is 4 list steps.
            do
            {
                --i;
                if (i < 0)
                    return -1;
                ClipModel cm = _itemsControl.Items[i] as ClipModel;
                if (cm != null && !cm.IsBoundTransition)
                    ++normalCount;
            }
            while (normalCount < cols);

            return i;
        }

        protected override int GetBelowIndex(int index)
        {
            int listCount = _itemsControl.Items.Count;
            int cols = GetColumnsCount();
            // Returns -1 when fewer than cols list entries remain after the index, or when the
            // index is negative.
            if (listCount - index <= cols || index < 0)
                return -1;

            int normalCount = 0;
            int i = index;
            do
            {
                ++i;
                if (i >= listCount)
                    return -1;
                ClipModel cm = _itemsControl.Items[i] as ClipModel;
                if (cm != null && !cm.IsBoundTransition)
                    ++normalCount;
            }
            while (normalCount < cols);

            return i;
        }

        protected override int GetNextPageIndex(int index)
        {
            // Rows per page come from the truncated viewport height divided by the row pitch. The
            // result is at least 1, so a tiny viewport still moves one row.
            int itemsInPage = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
            int cols = GetColumnsCount();
            // This counts list entries, so transitions make a page step land short of a full page
            // of tiles.
            return Math.Min(_itemsControl.Items.Count - 1, index + (itemsInPage * cols));
        }

        protected override int GetPrevPageIndex(int index)
        {
            int itemsInPage = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
            int cols = GetColumnsCount();
            return Math.Max(0, index - (itemsInPage * cols));
        }

        /// <summary>
        /// When an up or down key is pressed, we need to handle when to jump rows.
        /// Default is for non wrap panel, each key jumps a row.  This needs to handle left and right
        /// as well as up and down
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            ListView lv = _itemsControl as ListView;
            // All handling below needs the ListView selection API, so other hosts get no key
            // handling.
            if (lv == null)
                return;

            if (e.Key == Key.Right)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count > 0)
                    {
                        // If the second selected item lies before the anchor, the range is growing
                        // leftwards, and Shift+Right shrinks it by removing the last added item.
                        if (lv.SelectedItems.Count > 1 &&
                            lv.Items.IndexOf(lv.SelectedItems[1]) < lv.SelectedIndex)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - 1);
                        }
                        else
                        {
                            int newIndex = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) + 1;
                            // The check newIndex > 0 also rejects -1 + 1, which happens when the
                            // last selected item is no longer in the list.
                            if (newIndex > 0 && newIndex < lv.Items.Count)
                            {
                                lv.SelectedItems.Add(lv.Items[newIndex]);
                                ScrollToItemIndex(newIndex);
                            }
                        }
                    }
                    return;
                }
                else if (!lv.Items.MoveCurrentToNext())
                {
                    lv.Items.MoveCurrentToLast();
                }
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count > 0)
                    {
                        if (lv.SelectedItems.Count > 1 &&
                            lv.Items.IndexOf(lv.SelectedItems[1]) > lv.SelectedIndex)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - 1);
                        }
                        else
                        {
                            int newIndex = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) - 1;
                            if (newIndex >= 0 && newIndex < lv.Items.Count)
                            {
                                lv.SelectedItems.Add(lv.Items[newIndex]);
                                ScrollToItemIndex(newIndex);
                            }
                        }
                    }
                    return;
                }
                else if (!lv.Items.MoveCurrentToPrevious())
                {
                    lv.Items.MoveCurrentToFirst();
                }
            }
            else if (e.Key == Key.Up)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    // Moving Up the page
                    int newIndex = GetAboveIndex(lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]));
                    if (newIndex < 0)
                        newIndex = 0;
                    // Layout is held while many items are added one by one, so the panel does not
                    // redraw per item. It is released before scrolling so the scroll can take
                    // effect.
                    HoldOn = true;
                    bool addItemsDown = true;
                    // if shift up or down switches direction then we should remove extra items, but not the items already above
                    if (lv.SelectedItems.Count > 1 && lv.Items.IndexOf(lv.SelectedItems[1]) > lv.SelectedIndex)
                    {
                        // The shift down needs to have removed at least the number of cols to go back to previous state
                        for (int i = Math.Min(GetColumnsCount(), lv.SelectedItems.Count - 1); i > 0 && lv.SelectedItems.Count > 1; --i)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - i);
                        }
                        // Only add back items below if all items below have been deselected
                        addItemsDown = lv.SelectedItems.Count == 1;
                    }

                    if (addItemsDown)
                    {
                        // Adds items from just above the last selected item down to newIndex, with
                        // the last added item at the end of SelectedItems for the next step.
                        for (int i = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) - 1; i >= newIndex; --i)
                        {
                            lv.SelectedItems.Add(lv.Items[i]);
                        }
                    }
                    HoldOn = false;
                    ScrollToItemIndex(newIndex);
                }
                else
                {
                    int newIndex = GetAboveIndex(_itemsControl.Items.CurrentPosition);
                    if (newIndex < 0)
                        newIndex = 0;
                    if (newIndex < _itemsControl.Items.Count)
                    {
                        _itemsControl.Items.MoveCurrentToPosition(newIndex);
                    }
                }
            }
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    // Moving down the page
                    int newIndex = GetBelowIndex(lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]));
                    // With no row below, the selection extends to the end of the list.
                    if (newIndex < 0)
                        newIndex = lv.Items.Count - 1;

                    HoldOn = true;
                    bool addItemsUp = true;
                    // if shift up or down switches direction then we should remove extra items, but not the items already above
                    if (lv.SelectedItems.Count > 1 && lv.Items.IndexOf(lv.SelectedItems[1]) < lv.SelectedIndex)
                    {
                        // The shift up needs to have removed at least the number of cols to go back to previous state
                        for (int i = Math.Min(GetColumnsCount(), lv.SelectedItems.Count - 1); i > 0 && lv.SelectedItems.Count > 1; --i)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - i);
                        }
                        // Only add back items above if all items above have been deselected
                        addItemsUp = lv.SelectedItems.Count == 1;
                    }

                    if (addItemsUp)
                    {
                        for (int i = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) + 1; i <= newIndex; ++i)
                        {
                            lv.SelectedItems.Add(lv.Items[i]);
                        }
                    }
                    HoldOn = false;
                    ScrollToItemIndex(newIndex);
                }
                else
                {
                    int newIndex = GetBelowIndex(lv.Items.CurrentPosition);
                    if (newIndex < 0)
                        newIndex = lv.Items.Count - 1;

                    if (newIndex < lv.Items.Count)
                    {
                        lv.Items.MoveCurrentToPosition(newIndex);
                    }
                }
            }
            else if (e.Key == Key.Home)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    HoldOn = true;
                    // The range is extended from the primary SelectedItem, not from the last added
                    // item.
                    for (int i = lv.Items.IndexOf(lv.SelectedItem) - 1; i >= 0; --i)
                    {
                        lv.SelectedItems.Add(lv.Items[i]);
                    }
                    HoldOn = false;
                    ScrollToItemIndex(0);
                }
                else
                    lv.Items.MoveCurrentToFirst();
            }
            else if (e.Key == Key.End)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    HoldOn = true;
                    for (int i = lv.Items.IndexOf(lv.SelectedItem) + 1; i < lv.Items.Count; ++i)
                    {
                        lv.SelectedItems.Add(lv.Items[i]);
                    }
                    HoldOn = false;
                    ScrollToItemIndex(_itemsControl.Items.Count - 1);
                }
                else
                    lv.Items.MoveCurrentToLast();
            }
            else if (e.Key == Key.Next)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    // Moving down the page
                    int newIndex = GetNextPageIndex(lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]));
                    if (newIndex < 0)
                        newIndex = lv.Items.Count - 1;

                    HoldOn = true;
                    bool addItemsUp = true;
                    // if shift up or down switches direction then we should remove extra items, but not the items already above
                    if (lv.SelectedItems.Count > 1 && lv.Items.IndexOf(lv.SelectedItems[1]) < lv.SelectedIndex)
                    {
                        // The shift down needs to have removed at least the number of cols to go back to previous state
                        int itemsInPage = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
                        // Reversing a page-wise range removes up to one page of columns times
                        // rows.
                        for (int i = Math.Min(GetColumnsCount() * itemsInPage, lv.SelectedItems.Count - 1); i > 0 && lv.SelectedItems.Count > 1; --i)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - i);
                        }
                        // Only add back items up if all items up have been deselected
                        addItemsUp = lv.SelectedItems.Count == 1;
                    }

                    if (addItemsUp)
                    {
                        for (int i = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) + 1; i <= newIndex; ++i)
                        {
                            lv.SelectedItems.Add(lv.Items[i]);
                        }
                    }
                    HoldOn = false;
                    ScrollToItemIndex(newIndex);
                }
                else
                {
                    int newIndex = GetNextPageIndex(lv.Items.CurrentPosition);
                    if (newIndex < 0)
                        newIndex = lv.Items.Count - 1;

                    if (newIndex < lv.Items.Count)
                    {
                        lv.Items.MoveCurrentToPosition(newIndex);
                    }
                }
            }
            else if (e.Key == Key.Prior)
            {
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (lv.SelectedItems.Count == 0)
                        return;

                    // Moving up the page
                    int newIndex = GetPrevPageIndex(lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]));
                    if (newIndex < 0)
                        newIndex = 0;

                    HoldOn = true;
                    bool addItemsDown = true;
                    // if shift up or down switches direction then we should remove extra items, but not the items already above
                    if (lv.SelectedItems.Count > 1 && lv.Items.IndexOf(lv.SelectedItems[1]) > lv.SelectedIndex)
                    {
                        // The shift down needs to have removed at least the number of cols to go back to previous state
                        int itemsInPage = Math.Max(1, (int)Math.Ceiling((int)_viewport.Height / (ItemHeight + TilesPadding)));
                        for (int i = Math.Min(GetColumnsCount() * itemsInPage, lv.SelectedItems.Count - 1); i > 0 && lv.SelectedItems.Count > 1; --i)
                        {
                            lv.SelectedItems.RemoveAt(lv.SelectedItems.Count - i);
                        }
                        // Only add back items below if all items below have been deselected
                        addItemsDown = lv.SelectedItems.Count == 1;
                    }

                    if (addItemsDown)
                    {
                        for (int i = lv.Items.IndexOf(lv.SelectedItems[lv.SelectedItems.Count - 1]) - 1; i >= newIndex; --i)
                        {
                            lv.SelectedItems.Add(lv.Items[i]);
                        }
                    }
                    HoldOn = false;
                    ScrollToItemIndex(newIndex);
                }
                else
                {
                    int newIndex = GetPrevPageIndex(_itemsControl.Items.CurrentPosition);
                    if (newIndex < 0)
                        newIndex = 0;

                    if (newIndex < _itemsControl.Items.Count)
                    {
                        _itemsControl.Items.MoveCurrentToPosition(newIndex);
                    }
                }
            }
        }

        public void Arrange()
        {
            if (HoldOn)
                return;
            // The last known viewport is reused, so this relayout does not go through
            // MeasureOverride.
            base.Arrange(_viewport, true);
        }

        /// <summary>
        /// True will figure out widths and never call arrange.  This prevents unnecessary flashing
        /// </summary>
        public bool HoldOn { get; set; }
    }

    public class ClipTransitionTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            ClipModel cm = item as ClipModel;
            if (cm == null || element == null)
                return null;

            // Only TransitionBoundFile items get the transition template. Both template keys must
            // be resolvable from the container.
            if (cm.Type != Config.DirectoryProperties.ShortcutType.TransitionBoundFile)
                return element.FindResource("ClipTemplate") as DataTemplate;
            else
                return element.FindResource("TransitionTemplate") as DataTemplate;
        }
    }
}
