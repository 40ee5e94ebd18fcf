// Stand-in for the video controls' edge crop settings control (outside work in Components.UI.VideoControls).
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class Crop2 : UserControl
    {
    }
}
