// Stand-in for the video controls' LiveMatte hot spots control (outside work in Components.UI.VideoControls).
// The hot spots and their defaults live in the engine, which is not here: ResetAllHotspots does nothing.
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class HotSpots : UserControl
    {
        public void ResetAllHotspots()
        {
        }
    }
}
