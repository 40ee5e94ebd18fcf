// Stand-in for the outside controls library's time-of-day picker (outside code): a plain text box showing the
// time (hh:mm:ss); a time typed there is taken when the box loses focus or on Enter, other text is put back.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    public class TimePicker : UserControl
    {
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePicker)d).OnTimeChanged()));

        private readonly TextBox box = new TextBox { Text = "00:00:00", MinWidth = 60 };

        public TimePicker()
        {
            Content = box;
            box.LostFocus += (s, e) => TakeText();
            box.KeyDown += (s, e) => { if (e.Key == Key.Enter) TakeText(); };
        }

        /// <summary>Raised whenever Time changes.</summary>
        public event EventHandler TimeChanged;

        public TimeSpan Time
        {
            get { return (TimeSpan)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        private void TakeText()
        {
            TimeSpan time;
            if (TimeSpan.TryParse(box.Text, CultureInfo.InvariantCulture, out time))
                Time = time;
            box.Text = Time.ToString(@"hh\:mm\:ss");
        }

        private void OnTimeChanged()
        {
            box.Text = Time.ToString(@"hh\:mm\:ss");
            TimeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
