// Stand-in for the video controls' genlock settings control (outside work in Components.UI.VideoControls).
using System;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class GenlockControl : UserControl
    {
        private bool _GenlockEnabled;

        public event EventHandler GenlockEnabledChanged;

        public bool GenlockEnabled
        {
            get { return _GenlockEnabled; }
            set
            {
                if (_GenlockEnabled == value)
                    return;
                _GenlockEnabled = value;
                GenlockEnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
