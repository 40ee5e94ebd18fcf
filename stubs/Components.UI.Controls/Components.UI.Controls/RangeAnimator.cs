// Stand-in for the outside controls library's knob control (outside code).
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public class RangeAnimator : RangeBase
    {
        public double MouseSensitivity { get; set; } = 1.0;

        /// <summary>Raised when the user turns the knob.</summary>
        public event EventHandler DeltaChanged;
        /// <summary>Raised when the user asks for the default value (double click).</summary>
        public event EventHandler RequestDefault;

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Value += e.Delta / 120.0 * SmallChange * MouseSensitivity;
            DeltaChanged?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            RequestDefault?.Invoke(this, EventArgs.Empty);
        }
    }
}
