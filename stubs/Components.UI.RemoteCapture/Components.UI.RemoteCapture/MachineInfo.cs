// Stand-in for the remote-capture library's computer name model (outside code): plain state; renaming the
// computer is only recorded (it takes effect after a reboot).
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

        /// <summary>The name the computer gets at the next reboot; null when none was asked for.</summary>
        public static string PendingComputerName { get; private set; }

        public static void SetComputerName(string name)
        {
            PendingComputerName = name;
        }
    }
}
