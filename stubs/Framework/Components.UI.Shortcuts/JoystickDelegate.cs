// Stand-in for the shortcuts library's option names of the compact surface joystick (outside code).
namespace Components.UI.Shortcuts
{
    public static class JoystickDelegate
    {
        public const string VIRTUAL_ZOOM_PREFIX = "virtual_zoom";
        public const string MAIN_DSK1_PREFIX = "main_dsk1";
        public const string MAIN_DSK2_PREFIX = "main_dsk2";
        public const string VI_DSK1_PREFIX = "vi_dsk1";
        public const string VI_DSK2_PREFIX = "vi_dsk2";
        public const string VI_ROW_A_PREFIX = "vi_row_a";
        public const string VI_ROW_B_PREFIX = "vi_row_b";
        public static readonly string[] JoystickOptions =
            { VIRTUAL_ZOOM_PREFIX, MAIN_DSK1_PREFIX, MAIN_DSK2_PREFIX, VI_DSK1_PREFIX, VI_DSK2_PREFIX, VI_ROW_A_PREFIX, VI_ROW_B_PREFIX };
    }
}
