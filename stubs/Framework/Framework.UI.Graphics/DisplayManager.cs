// Stand-in for the framework's graphics display manager (outside code): the displays are the monitors Windows reports.
using System.Linq;

namespace Framework.UI.Graphics
{
    public static class DisplayManager
    {
        static DisplayManager()
        {
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += (sender, e) => DisplaySettingChanged?.Invoke(null, e);
        }

        /// <summary>Raised when Windows reports a change of the monitors or their modes.</summary>
        public static event System.EventHandler DisplaySettingChanged;

        /// <summary>Every monitor Windows reports, the primary first.</summary>
        public static System.Collections.Generic.List<Display> AttachedDisplays => Framework.UI.UnifiedDisplayManager.DisplayManager.GetAllDisplays.Select(FromMonitor).ToList();

        public static int AttachedDisplayCount => AttachedDisplays.Count;

        /// <summary>The monitors in use for the desktop.</summary>
        public static System.Collections.Generic.List<Display> ActiveDisplays => Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays.Select(FromMonitor).ToList();

        public static int ActiveDisplayCount => ActiveDisplays.Count;

        /// <summary>The first monitor Windows reports (the primary one).</summary>
        public static Display PrimaryDisplay => FromMonitor(Framework.UI.UnifiedDisplayManager.DisplayManager.GetAllDisplays.FirstOrDefault());

        /// <summary>The second monitor Windows reports; not attached when there is none.</summary>
        public static Display SecondaryDisplay => FromMonitor(Framework.UI.UnifiedDisplayManager.DisplayManager.GetAllDisplays.Skip(1).FirstOrDefault());

        private static Display FromMonitor(Framework.UI.UnifiedDisplayManager.Display monitor)
        {
            var display = new Display { IsAttached = monitor != null };
            if (monitor != null)
            {
                display.CurrentDisplayMode.Bounds = monitor.Screen.Bounds;
                display.SupportedDisplayModes = new System.Collections.Generic.List<DisplayMode> { display.CurrentDisplayMode };
            }
            return display;
        }

        /// <summary>The display containing the point; null when none does.</summary>
        public static Display GetDisplayFromPoint(System.Drawing.Point point)
        {
            var display = Framework.UI.UnifiedDisplayManager.DisplayManager.GetAllDisplays.FirstOrDefault(x => x.Screen.Bounds.Contains(point));
            return display == null ? null : new Display { CurrentDisplayMode = { Bounds = display.Screen.Bounds } };
        }
    
        /// <summary>Where a panel goes beside a target element.</summary>
        public enum PanelPlacement
        {
            Left,
            Right,
            Top,
            Bottom
        }

        public static Display GetDisplayFromPoint(System.Windows.Point point)
        {
            return GetDisplayFromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
        }

        /// <summary>The screen point at which the panel sits on the given side of the target.</summary>
        public static System.Windows.Point GetPlacementPointForPanel(System.Windows.FrameworkElement target, System.Windows.FrameworkElement panel, PanelPlacement placement)
        {
            var origin = target.PointToScreen(new System.Windows.Point(0, 0));
            switch (placement)
            {
                case PanelPlacement.Left: return new System.Windows.Point(origin.X - panel.ActualWidth, origin.Y);
                case PanelPlacement.Right: return new System.Windows.Point(origin.X + target.ActualWidth, origin.Y);
                case PanelPlacement.Top: return new System.Windows.Point(origin.X, origin.Y - panel.ActualHeight);
                default: return new System.Windows.Point(origin.X, origin.Y + target.ActualHeight);
            }
        }
}
}
