// Stand-in for the framework's graphics display description (outside code): one monitor and its current mode.
using System.Collections.Generic;
using System.Drawing;

namespace Framework.UI.Graphics
{
    public class Display
    {
        public DisplayMode CurrentDisplayMode { get; set; } = new DisplayMode();

        /// <summary>The area windows may use, in screen pixels.</summary>
        public Rectangle WorkingArea => CurrentDisplayMode.Bounds;

        /// <summary>The graphics adapter's name, "" when unknown.</summary>
        public string AdapterName { get; set; } = "";

        /// <summary>The monitor's output number on its adapter, -1 when unknown.</summary>
        public int IndexOnDevice { get; set; } = -1;

        /// <summary>False when no monitor is there.</summary>
        public bool IsAttached { get; set; }

        /// <summary>The modes the monitor offers; null when none is attached.</summary>
        public List<DisplayMode> SupportedDisplayModes { get; set; }

        /// <summary>The primary monitor's scaling in percent (100 at 96 dpi).</summary>
        public static int PrimaryDpi => Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CurrentDPI ?? 100;
    
        public string DisplayName { get; set; }

        /// <summary>Keeps the new mode of the display; false when the display is not attached.</summary>
        public bool SetResolutionAndFrequency(int width, int height, int frequency)
        {
            if (!IsAttached)
                return false;
            CurrentDisplayMode.Bounds = new System.Drawing.Rectangle(CurrentDisplayMode.Bounds.X, CurrentDisplayMode.Bounds.Y, width, height);
            CurrentDisplayMode.Frequency = frequency;
            return true;
        }
}
}
