// Stand-in for the video controls' input tracker settings control (outside work in Components.UI.VideoControls).
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class Tracker : UserControl
    {
        public static readonly DependencyProperty IsAdjustingTrackingProperty =
            DependencyProperty.Register("IsAdjustingTracking", typeof(bool), typeof(Tracker), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>True while the user adjusts the tracking values.</summary>
        public bool IsAdjustingTracking
        {
            get { return (bool)GetValue(IsAdjustingTrackingProperty); }
            set { SetValue(IsAdjustingTrackingProperty, value); }
        }
    }
}
