// Stand-in for the remote-capture library's procamp slider (outside code): a plain slider.
using System.Windows.Controls;

namespace Components.UI.RemoteCapture
{
    public class ProcampSlider : Slider
    {
    }
}
