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
    
        /// <summary>User activity (a click or a move) keeps the LED displays awake; the time of the last one.</summary>
        public DateTime LastUserActivity { get; private set; }

        public void UserClick()
        {
            LastUserActivity = DateTime.Now;
        }

        /// <summary>The point (in the main window) the mouse moved to last.</summary>
        public System.Windows.Point LastMousePosition { get; private set; }

        public void MouseMove(System.Windows.Point position)
        {
            LastMousePosition = position;
            LastUserActivity = DateTime.Now;
        }
}
}
