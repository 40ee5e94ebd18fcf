// Stand-in for the video controls' input tracker settings control (outside work in Components.UI.VideoControls).
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class Tracker : UserControl
    {
    }
}
