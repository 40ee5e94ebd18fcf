// Stand-in for the shortcuts library's Gemini joystick mode delegate (what a Gemini joystick drives) (outside code).
using System.Collections.Generic;

namespace Components.UI.Shortcuts
{
    public class GeminiJoystickModeDelegate : Delegate
    {
        public GeminiJoystickModeDelegate(int joystick) : base("geminijoystickmode" + joystick, "geminijoystickmode" + joystick + "_delegate")
        {
            Init();
        }

        public override string[] Options => GeminiJoystickDelegate.JoystickModeOptions;
        public override string[] ClientShortcuts => new string[0];

    }
}
