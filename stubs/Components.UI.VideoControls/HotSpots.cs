// Stand-in for the video controls' LiveMatte hot spots control (outside work in Components.UI.VideoControls).
// The hot spots and their defaults live in the engine, which is not here: ResetAllHotspots does nothing.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class HotSpots : UserControl
    {
        public static readonly DependencyProperty IsAdjustingHotspotsProperty =
            DependencyProperty.Register("IsAdjustingHotspots", typeof(bool), typeof(HotSpots), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>True while the user adjusts the hot spots.</summary>
        public bool IsAdjustingHotspots
        {
            get { return (bool)GetValue(IsAdjustingHotspotsProperty); }
            set { SetValue(IsAdjustingHotspotsProperty, value); }
        }

        public void ResetAllHotspots()
        {
        }
    }
}
