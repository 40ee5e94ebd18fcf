// Stand-in for the remote-capture library's waveform/vectorscope preview (outside code).
namespace Components.UI.RemoteCapture
{
    public class WaveformVectorscopeControl : PreviewWindow
    {
    }
}
