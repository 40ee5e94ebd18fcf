// Stand-in for the video controls' colour (proc amp) settings control (outside work in Components.UI.VideoControls).
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class Procamp2 : UserControl
    {
    }
}
