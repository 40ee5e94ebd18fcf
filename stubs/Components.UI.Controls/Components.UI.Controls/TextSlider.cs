// Stand-in for the outside controls library's slider with a text read-out (outside code).
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    public class TextSlider : Slider
    {
        /// <summary>Raised when the user finishes dragging the value.</summary>
        public event EventHandler FinishedEditing;

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }
    }
}
