// Stand-in for the remote-capture library's saved window settings (outside code): kept as session attributes.
using Components.UI.Config;

namespace Components.UI.RemoteCapture
{
    public class SerializedSettings
    {
        private const string Element = "RemoteCaptureSettings";

        public SerializedSettings(int numInputs)
        {
            int value;
            PrimaryMonitorWorkspace = int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("PrimaryMonitorWorkspace", Element), out value) ? value : 0;
            SecondaryMonitorWorkspace = int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("SecondaryMonitorWorkspace", Element), out value) ? value : 0;
        }

        public int PrimaryMonitorWorkspace { get; set; }
        public int SecondaryMonitorWorkspace { get; set; }

        public void Save()
        {
            SessionHandler.GetSessionHandler().SetAttribute("PrimaryMonitorWorkspace", PrimaryMonitorWorkspace.ToString(), Element, false);
            SessionHandler.GetSessionHandler().SetAttribute("SecondaryMonitorWorkspace", SecondaryMonitorWorkspace.ToString(), Element, true);
        }
    }
}
