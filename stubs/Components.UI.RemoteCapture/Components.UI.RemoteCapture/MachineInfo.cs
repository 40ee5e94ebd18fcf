// Stand-in for the remote-capture library's computer name model (outside code): plain state. Renaming the
// computer (SetComputerName) is the operating system's work, done at a reboot: it is not done here.
using System;
using System.ComponentModel;

namespace Components.UI.RemoteCapture
{
    public class MachineInfo : INotifyPropertyChanged
    {
        private string m_MachineName = Environment.MachineName;
        private bool m_IsMachineEditable;

        public event PropertyChangedEventHandler PropertyChanged;

        public string MachineName
        {
            get { return m_MachineName; }
            set { m_MachineName = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MachineName))); }
        }

        public bool IsMachineEditable
        {
            get { return m_IsMachineEditable; }
            set { m_IsMachineEditable = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsMachineEditable))); }
        }

        public static void SetComputerName(string name)
        {
            // The operating system's work (see the top of the file).
        }
    }
}
