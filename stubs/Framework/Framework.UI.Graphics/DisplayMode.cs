// Stand-in for the framework's graphics display mode (outside code): a monitor's size, place, rate and aspect.
using System.Drawing;

namespace Framework.UI.Graphics
{
    public class DisplayMode
    {
        public Rectangle Bounds { get; set; }

        public int Left => Bounds.Left;

        public int Top => Bounds.Top;

        public int Width => Bounds.Width;

        public int Height => Bounds.Height;

        public int Frequency { get; set; }

        public int AspectRatioX { get; set; }

        public int AspectRatioY { get; set; }
    }
}
