// Stand-in for the shortcuts library's option names of a Gemini joystick (outside code).
namespace Components.UI.Shortcuts
{
    public static class GeminiJoystickDelegate
    {
        public const string FOCUS_PREFIX = "focus";
        public const string IRIS_PREFIX = "iris";
        public const string ZOOM_PREFIX = "zoom";
        public static readonly string[] JoystickModeOptions = { ZOOM_PREFIX, FOCUS_PREFIX, IRIS_PREFIX };
    }
}
