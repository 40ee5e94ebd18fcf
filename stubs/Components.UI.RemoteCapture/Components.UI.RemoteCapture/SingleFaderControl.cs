// Stand-in for the remote-capture library's audio gain fader (outside code): a plain vertical slider.
using System.Windows.Controls;

namespace Components.UI.RemoteCapture
{
    public class SingleFaderControl : Slider
    {
        public SingleFaderControl()
        {
            Orientation = Orientation.Vertical;
        }
    }
}
