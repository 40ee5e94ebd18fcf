// Stand-in for the engine's overlay (DSK) control (outside code): its output, plain state.
using System.Windows.Controls;

namespace Framework.UI.Video
{
    public class OverlayControl : Control
    {
        public int OutputIndex { get; set; }
    }
}
