// Stand-in for the remote-capture library's preview of a network input (outside code): plain state.
using Components.UI.Ext;

namespace Components.UI.RemoteCapture
{
    public class NetInputVideoPreview : PreviewWindow
    {
        public ExternalInputSourceController NetInputVideoSourceController { get; set; }
        public ExternalInputSourceController NetInputAudioSourceController { get; set; }
    }
}
