// Stand-in for the video controls' genlock settings control (outside work in Components.UI.VideoControls).
using System;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class GenlockControl : UserControl
    {
        public event EventHandler GenlockEnabledChanged;
    }
}
