// Stand-in for the outside controls library's time-of-day picker (outside code).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    public class TimePicker : Control
    {
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePicker)d).TimeChanged?.Invoke(d, EventArgs.Empty)));

        /// <summary>Raised whenever Time changes.</summary>
        public event EventHandler TimeChanged;

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
    }
}
