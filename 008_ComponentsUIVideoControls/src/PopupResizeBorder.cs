/*
 * Resizes the Popup that encloses this control when the user drags thumbs in its template. On
 * Loaded, thumbs whose names contain Top, Bottom, Left or Right get two handlers. A press reads
 * the lock_mouse user attribute, and each drag step resizes the popup. HandleResize finds the
 * popup once through the logical tree and caches it. The first drag step switches a relatively
 * placed popup to absolute placement. Later steps move and size the content within minimum sizes,
 * the bounds of the display under it, and maximum sizes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.UI.Config;
using Components.UI.Controls;
using Framework.UI.Graphics;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// PopupResizeBorder
    /// </summary>
    public class PopupResizeBorder : ContentControl
    {
        /// <summary>
        /// Refreshed on every thumb press, so it holds the lock_mouse value that was current when
        /// the drag started.
        /// </summary>
        private bool _IsLocked;
        /// <summary>
        /// Cache of the enclosing popup. It stays null until a lookup succeeds, so a failed search
        /// is tried again on the next drag.
        /// </summary>
        private Popup m_Popup;

        /// <summary>
        /// PopupResizeBorder
        /// </summary>
        static PopupResizeBorder()
        {
            // Makes the control use the style keyed to its own type rather than the one for
            // ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(PopupResizeBorder),
                new FrameworkPropertyMetadata(typeof(PopupResizeBorder)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupResizeBorder"/> class.
        /// </summary>
        public PopupResizeBorder()
        {
            // In the designer no handlers are attached, so no resizing happens there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += this.OnLoaded;
            }
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // If no thumbs are found yet, the handler stays attached and tries again on a later
            // Loaded. Once thumbs are found, it detaches so a reload does not wire the same thumbs
            // twice.
            var thumbs = Framework.UI.WpfUtilities.FindVisualChildren<Thumb>(this);
            if (thumbs != null && thumbs.Count() > 0)
            {
                this.Loaded -= this.OnLoaded;
                foreach (var thumb in thumbs)
                {
                    // A corner name such as "TopLeft" matches two sides and later resizes both.
                    if (thumb.Name.Contains("Top") || thumb.Name.Contains("Bottom") || thumb.Name.Contains("Left") || thumb.Name.Contains("Right"))
                    {
                        thumb.PreviewMouseLeftButtonDown += this.OnThumbPreviewMouseDown;
                        thumb.DragDelta += this.HandleResize;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the mouse lock setting when a resize thumb is pressed.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">The event data.</param>
        private void OnThumbPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var lockCheck = UserHandler.GetUserHandler().GetAttribute("lock_mouse");
            if(string.IsNullOrEmpty(lockCheck))
            {
                this._IsLocked = false;
            }
            else
            {
                // bool.Parse accepts only true or false in any letter case and throws a
                // FormatException for any other text.
                this._IsLocked = bool.Parse(lockCheck);
            }

        }

        /// <summary>
        /// Drag handler that turns each DragDelta step into a new size and top-left position for
        /// the popup's content.
        /// </summary>
        private void HandleResize(object sender, DragDeltaEventArgs e)
        {
            // Get the popup. If it isn't found, just exit.
            var myPopup = this.GetPopup();

            if (myPopup != null)
            {
                var thumb = sender as Thumb;
                if (thumb != null)
                {
                    var isLocked = this._IsLocked;

                    var isTop = thumb.Name.Contains("Top");
                    var isBottom = thumb.Name.Contains("Bottom");
                    var isLeft = thumb.Name.Contains("Left");
                    var isRight = thumb.Name.Contains("Right");

                    if (!isTop && !isBottom && !isLeft && !isRight)
                    {
                        return;
                    }

                    // calculate the popup's new dimentions
                    var content = myPopup as FrameworkElement;
                    // The popup itself is sized, unless its Width or Height is zero or NaN. In
                    // that case its FrameworkElement child is sized instead.
                    if (myPopup.Child != null)
                    {
                        if (myPopup.Child is FrameworkElement child)
                        {
                            if (ControlsHelper.IsZeroOrNaN(myPopup.Width) || ControlsHelper.IsZeroOrNaN(myPopup.Height))
                            {
                                content = child;
                            }
                        }
                    }

                    var deltaHorizontal = 0.0;
                    var deltaVertical = 0.0;

                    // The minimum is never below 10, even when MinHeight or MinWidth is 0.
                    var minHeight = Math.Max(10, content.MinHeight);
                    var minWidth = Math.Max(10, content.MinWidth);

                    // Intended size not exceeding these values
                    var maxHeight = 900.0d;
                    // Default caps, raised at 935 to 82.5% of the display size. On a 1920x1080
                    // mode the width cap becomes 1584 and the height cap stays 900, because 891 is
                    // smaller.
                    var maxWidth = 1440.0d;

                    // On the first drag the popup is pinned at the child's current screen position
                    // with zero offsets. The event is consumed without resizing, so that step's
                    // change is dropped and later steps take the absolute path below.
                    if (myPopup.Placement != PlacementMode.Absolute &&
                        myPopup.Placement != PlacementMode.AbsolutePoint)
                    {
                        if (myPopup.Child != null)
                        {
                            var popupPosition = myPopup.Child.PointToScreen(new Point(0, 0));
                            deltaHorizontal = popupPosition.X;
                            deltaVertical = popupPosition.Y;
                        }

                        myPopup.Placement = PlacementMode.Absolute;
                        myPopup.HorizontalOffset = 0;
                        myPopup.VerticalOffset = 0;
                        myPopup.PlacementRectangle = new Rect(deltaHorizontal, deltaVertical, 0, 0);
                        e.Handled = true;
                        return;
                    }

                    // The current top-left, which stays the reference point for deciding which
                    // edge moved.
                    deltaHorizontal = myPopup.PlacementRectangle.Left + myPopup.HorizontalOffset;
                    deltaVertical = myPopup.PlacementRectangle.Top + myPopup.VerticalOffset;

                    var height = content.Height;
                    var width = content.Width;
                    var newTop = deltaVertical;
                    var newLeft = deltaHorizontal;

                    // A NaN Height means the content is auto-sized, so the rendered size is used
                    // as the starting value.
                    if (double.IsNaN(height))
                    {
                        height = content.ActualHeight;
                    }

                    if (double.IsNaN(width))
                    {
                        width = content.ActualWidth;
                    }

                    // The minimum checks use the sizes above, including the ActualWidth and
                    // ActualHeight fallback when the declared sizes are NaN.
                    if (isBottom && height + e.VerticalChange > minHeight)
                    {
                        height += e.VerticalChange;
                    }

                    if (isRight && width + e.HorizontalChange > minWidth)
                    {
                        width += e.HorizontalChange;
                    }

                    // Dragging the top edge moves the top and changes the height in opposite
                    // directions, so the bottom stays put. For example, with VerticalChange -20
                    // and height 300, newTop drops by 20 and height becomes 320.
                    if (isTop && height - e.VerticalChange > minHeight)
                    {
                        newTop += e.VerticalChange;
                        height -= e.VerticalChange;
                    }

                    if (isLeft && width - e.HorizontalChange > minWidth)
                    {
                        newLeft += e.HorizontalChange;
                        width -= e.HorizontalChange;
                    }

                    var cornerRight = newLeft + width;
                    var cornerBottom = newTop + height;

                    var sizeWithinBounds = true;

                    // When the mouse is not locked, a coordinate at or below 0 is looked up as 1.
                    // When it is locked, the truncated value is used as it is.
                    var display = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point(!isLocked && newLeft <= 0 ? 1 : (int)newLeft, !isLocked && newTop <= 0 ? 1 : (int)newTop));	//Added support for multiple monitors & negative displays outside of base monitor
                    if (display != null)
                    {
                        var bounds = display.CurrentDisplayMode.Bounds;
                        // Only the edges being dragged are checked against the display, and a
                        // failure rejects the whole step. With no display found, the step counts
                        // as within bounds.
                        sizeWithinBounds = (!isRight || bounds.Right >= cornerRight)
                            && (!isBottom || bounds.Bottom >= cornerBottom)
                            && (!isLeft || bounds.Left <= newLeft)
                            && (!isTop || bounds.Top <= newTop)
                            ? true : false;

                        maxWidth = Math.Max(maxWidth, (display.CurrentDisplayMode.Width * .825));
                        maxHeight = Math.Max(maxHeight, (display.CurrentDisplayMode.Height * .825));
                    }

                    // Both caps are strict, so a width exactly equal to maxWidth is rejected.
                    if (sizeWithinBounds && width < maxWidth && height < maxHeight)
                    {
                        // newTop or newLeft can exceed the reference only when the top or left
                        // edge is dragged inward. In that case the shrinking side is applied and
                        // the layout updated before the other dimension is set.
                        if (newTop > deltaVertical && newLeft > deltaHorizontal)
                        {
                            content.Width = width;
                            content.Height = height;
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();
                        }
                        else if (newTop > deltaVertical)
                        {
                            content.Height = height;
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();
                            content.Width = width;
                        }
                        else if (newLeft > deltaHorizontal)
                        {
                            content.Width = width;
                            myPopup.InvalidateMeasure();
                            myPopup.UpdateLayout();
                            content.Height = height;
                        }
                        else
                        {
                            content.Width = width;
                            content.Height = height;
                        }

                        // The placement runs synchronously at Send priority after the size
                        // changes. The offsets are subtracted so that the rectangle plus the
                        // offsets gives newLeft and newTop.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            myPopup.PlacementRectangle = new Rect(newLeft - myPopup.HorizontalOffset, newTop - myPopup.VerticalOffset, 0, 0);
                            myPopup.Placement = PlacementMode.Absolute;
                        }), System.Windows.Threading.DispatcherPriority.Send, null);
                        // The event is marked handled only when a change was applied. Rejected
                        // steps leave it unhandled.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks logical parents from Parent until a Popup is found. It returns null when this
        /// control has no parent or no ancestor is a Popup.
        /// </summary>
        private Popup GetPopup()
        {
            if (this.m_Popup == null)
            {
                var parent = this.Parent;
                if (parent == null)
                {
                    return null;
                }

                while (!(parent is Popup) && parent != null)
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }
                this.m_Popup = parent as Popup;
            }

            return this.m_Popup;
        }
    }
}
