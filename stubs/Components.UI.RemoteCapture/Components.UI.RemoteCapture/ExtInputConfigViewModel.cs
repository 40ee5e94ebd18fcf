// Stand-in for the remote-capture library's configuration view model of one input (outside code): plain state.
using System.ComponentModel;
using Components.UI.Ext;

namespace Components.UI.RemoteCapture
{
    public class ExtInputConfigViewModel : INotifyPropertyChanged
    {
        private string m_GrabFolder = string.Empty;
        private string m_DisplayName = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public ExternalInputSourceController ExtInputVideoSourceController { get; set; }
        public ExternalInputSourceController ExtInputAudioSourceController { get; set; }

        public string GrabFolder
        {
            get { return m_GrabFolder; }
            set { m_GrabFolder = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GrabFolder))); }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DisplayName))); }
        }
    }
}
