// Stand-in for the outside controls library's timecode offset slider (outside code).
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    public class TimeCodeSlider : Slider
    {
        /// <summary>Raised when the user finishes setting the value.</summary>
        public event EventHandler ValueSetByUser;

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            ValueSetByUser?.Invoke(this, EventArgs.Empty);
        }
    }
}
