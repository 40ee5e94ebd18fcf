// Stand-in for the outside controls library's slider with a text read-out (outside code).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    public class TextSlider : Slider
    {
        /// <summary>Raised when the user finishes dragging the value.</summary>
        public event EventHandler FinishedEditing;

        /// <summary>Raised with the new value whenever the value changes.</summary>
        public new event EventHandler<TextSliderValueChangedEventArgs> ValueChanged;

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ValueChanged?.Invoke(this, new TextSliderValueChangedEventArgs(newValue));
        }
    }
}
