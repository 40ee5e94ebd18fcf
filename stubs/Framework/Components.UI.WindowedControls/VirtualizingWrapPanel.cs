// Stand-in for the framework's virtualizing wrap panel (outside code): tiles of ItemWidth x ItemHeight in rows,
// realized from the first visible row, scrolled vertically.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Components.UI.WindowedControls
{
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        protected ItemsControl _itemsControl;
        protected IItemContainerGenerator _generator;
        protected Size _viewport;
        private Size _extent;
        private Point _offset;

        public double ItemWidth { get; set; } = 120;
        public double ItemHeight { get; set; } = 90;
        public double TilesPadding { get; set; } = 4;

        protected override Size MeasureOverride(Size availableSize) { return Arrange(availableSize, true); }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _viewport = finalSize;
            ArrangeChildren();
            return finalSize;
        }

        /// <summary>Realizes and prepares the visible items; arranges them too unless only measuring.</summary>
        protected virtual Size Arrange(Size givenSize, bool measure)
        {
            _itemsControl = ItemsControl.GetItemsOwner(this);
            _generator = ItemContainerGenerator;
            _viewport = givenSize;
            if (_itemsControl == null || _generator == null)
                return givenSize;
            int cols = GetColumnsCount();
            int count = _itemsControl.Items.Count;
            int lines = (int)Math.Ceiling(givenSize.Height / (ItemHeight + TilesPadding)) + 1;
            int first = Math.Max(0, CalculateFirstVisibleIndex(_offset.Y, cols));
            int last = Math.Min(count, first + CountOfVisibleItems(first, lines, cols));
            if (first < last)
            {
                GeneratorPosition start = _generator.GeneratorPositionFromIndex(first);
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (_generator.StartAt(start, GeneratorDirection.Forward, true))
                    for (int i = first; i < last; i++, childIndex++)
                    {
                        var child = (UIElement)_generator.GenerateNext(out bool isNew);
                        if (isNew)
                        {
                            if (childIndex >= InternalChildren.Count) AddInternalChild(child);
                            else InsertInternalChild(childIndex, child);
                            _generator.PrepareItemContainer(child);
                        }
                        PrepareNewChild(child, i, cols);
                    }
            }
            int rows = (CountOfVisibleItems() + cols - 1) / cols;
            _extent = new Size(givenSize.Width, Margin.Top + TilesPadding + rows * (ItemHeight + TilesPadding));
            ScrollOwner?.InvalidateScrollInfo();
            if (!measure)
                ArrangeChildren();
            return givenSize;
        }

        protected virtual Size ForceArrange(Size givenSize, bool measure) { return Arrange(givenSize, measure); }

        protected virtual void PrepareNewChild(UIElement child, int itemIndex, int cols)
        {
            if (child is FrameworkElement fe)
            {
                fe.Width = ItemWidth;
                fe.Height = ItemHeight;
            }
            child.Measure(new Size(ItemWidth, ItemHeight));
        }

        public virtual void ArrangeChildren()
        {
            if (_generator == null)
                return;
            int cols = GetColumnsCount();
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int itemIndex = _generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                if (itemIndex >= 0)
                    ArrangeChild(InternalChildren[i], TilesPadding, Margin, ItemWidth, ItemHeight, cols, itemIndex, 0, 0);
            }
        }

        protected void ArrangeChild(UIElement child, double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset, double yoffset)
        {
            Rect r = GetItemBoundRect(tilesPadding, margin, itemWidth, itemHeight, cols, itemIndex, xoffset, yoffset);
            r.Offset(-_offset.X, -_offset.Y);
            child.Arrange(r);
        }

        /// <summary>The item's cell, in rows of cols cells, in the panel's unscrolled coordinates.</summary>
        protected virtual Rect GetItemBoundRect(double tilesPadding, Thickness margin, double itemWidth, double itemHeight, int cols, int itemIndex, double xoffset = 0, double yoffset = 0)
        {
            int row = itemIndex / cols, col = itemIndex % cols;
            return new Rect(tilesPadding + col * (itemWidth + tilesPadding) + xoffset,
                margin.Top + tilesPadding + row * (itemHeight + tilesPadding) + yoffset, itemWidth, itemHeight);
        }

        protected int GetColumnsCount()
        {
            return Math.Max(1, (int)((_viewport.Width - TilesPadding) / (ItemWidth + TilesPadding)));
        }

        protected virtual int CountOfVisibleItems() { return _itemsControl == null ? 0 : _itemsControl.Items.Count; }

        protected virtual int CountOfVisibleItems(int index, int visibleLines, int cols) { return visibleLines * cols; }

        protected virtual int CalculateFirstVisibleIndex(double offset, int cols) { return (int)(offset / (ItemHeight + TilesPadding)) * cols; }

        protected virtual int GetAboveIndex(int index) { return index - GetColumnsCount(); }

        protected virtual int GetBelowIndex(int index)
        {
            int below = index + GetColumnsCount();
            return below < CountOfVisibleItems() ? below : -1;
        }

        private int PageItems() { return Math.Max(1, (int)(_viewport.Height / (ItemHeight + TilesPadding))) * GetColumnsCount(); }

        protected virtual int GetNextPageIndex(int index) { return Math.Min(CountOfVisibleItems() - 1, index + PageItems()); }

        protected virtual int GetPrevPageIndex(int index) { return Math.Max(0, index - PageItems()); }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace || args.Action == NotifyCollectionChangedAction.Move)
                RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
            base.OnItemsChanged(sender, args);
        }

        // IScrollInfo: vertical scrolling over the rows.
        public bool CanVerticallyScroll { get; set; }
        public bool CanHorizontallyScroll { get; set; }
        public double ExtentWidth { get { return _extent.Width; } }
        public double ExtentHeight { get { return _extent.Height; } }
        public double ViewportWidth { get { return _viewport.Width; } }
        public double ViewportHeight { get { return _viewport.Height; } }
        public double HorizontalOffset { get { return _offset.X; } }
        public double VerticalOffset { get { return _offset.Y; } }
        public ScrollViewer ScrollOwner { get; set; }
        public void LineUp() { SetVerticalOffset(VerticalOffset - ItemHeight / 4); }
        public void LineDown() { SetVerticalOffset(VerticalOffset + ItemHeight / 4); }
        public void LineLeft() { }
        public void LineRight() { }
        public void PageUp() { SetVerticalOffset(VerticalOffset - ViewportHeight); }
        public void PageDown() { SetVerticalOffset(VerticalOffset + ViewportHeight); }
        public void PageLeft() { }
        public void PageRight() { }
        public void MouseWheelUp() { SetVerticalOffset(VerticalOffset - ItemHeight / 2); }
        public void MouseWheelDown() { SetVerticalOffset(VerticalOffset + ItemHeight / 2); }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }
        public void SetHorizontalOffset(double offset) { }

        public void SetVerticalOffset(double offset)
        {
            _offset.Y = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));
            ScrollOwner?.InvalidateScrollInfo();
            InvalidateMeasure();
        }

        public Rect MakeVisible(Visual visual, Rect rectangle) { return rectangle; }
    }
}
