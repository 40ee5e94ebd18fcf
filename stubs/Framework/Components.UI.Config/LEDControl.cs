// Stand-in for the config library's control of the LED (tally/name) displays (outside code): plain state.
using System;

namespace Components.UI.Config
{
    public class LEDControl
    {
        public object AudioMixer { get; set; }
        /// <summary>The window the settings window opened over; zero before it opened.</summary>
        public IntPtr ConfigWindowOwner { get; private set; }
        public bool IsShutDown { get; private set; }

        public void OpenLEDConfigWindow(IntPtr owner)
        {
            ConfigWindowOwner = owner;
        }

        public void Shutdown()
        {
            IsShutDown = true;
        }
    }
}
