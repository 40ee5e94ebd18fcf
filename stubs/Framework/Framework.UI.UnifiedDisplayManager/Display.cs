// Stand-in for the framework's unified display description (outside code): one attached monitor.
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Framework.UI.UnifiedDisplayManager
{
    public class Display
    {
        /// <summary>The monitor's area in screen pixels.</summary>
        public class DisplayScreen
        {
            public Rectangle Bounds { get; set; }
        }

        public DisplayScreen Screen { get; set; } = new DisplayScreen();

        /// <summary>Index of the multiview (workspace) shown on this display; 0 for the interface display.</summary>
        public int MultiviewIndex { get; set; }

        public bool Active { get; set; } = true;

        /// <summary>Scaling in percent (100 = 96 dpi).</summary>
        public int? CurrentDPI { get; set; } = 100;

        public Rectangle ScreenRect => Screen.Bounds;

        /// <summary>The display's area in device-independent units.</summary>
        public Rect GetCurrentBoundsIgnoreDiscrepancy
        {
            get
            {
                var scale = (CurrentDPI ?? 100) / 100.0;
                return new Rect(Screen.Bounds.X / scale, Screen.Bounds.Y / scale, Screen.Bounds.Width / scale, Screen.Bounds.Height / scale);
            }
        }

        /// <summary>Places the popup in the middle of this display.</summary>
        public void CenterPopupOnDisplay(Popup popup)
        {
            var bounds = GetCurrentBoundsIgnoreDiscrepancy;
            var child = popup.Child as FrameworkElement;
            popup.Placement = PlacementMode.Absolute;
            popup.HorizontalOffset = bounds.Left + (bounds.Width - (child?.ActualWidth ?? 0)) / 2;
            popup.VerticalOffset = bounds.Top + (bounds.Height - (child?.ActualHeight ?? 0)) / 2;
        }
    
        /// <summary>The display device's name (e.g. "\\.\DISPLAY1").</summary>
        public string DeviceName { get; set; }
}
}
