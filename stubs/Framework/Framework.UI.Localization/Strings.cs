// Stand-in for the framework's generated table of localized UI strings (outside code).
namespace Framework.UI.Localization
{
    public static class Strings
    {
        /// <summary>
        /// Each entry in this stub is fixed English text, the same under every UI culture, whereas
        /// a generated localized table looks each string up for the current culture.
        /// </summary>
        public static string Preset1 => "Preset 1";
        public static string Preset2 => "Preset 2";
        public static string Preset3 => "Preset 3";
        public static string Preset4 => "Preset 4";
        public static string Preset5 => "Preset 5";
        public static string Preset6 => "Preset 6";
        public static string Preset7 => "Preset 7";
        public static string Preset8 => "Preset 8";
        public static string Black => "Black";
        public static string BottomHalf => "Bottom Half";
        public static string BottomLeft => "Bottom Left";
        public static string BottomRight => "Bottom Right";
        public static string Clock => "Clock";
        public static string ConfigLabel_Grab => "Grab";
        public static string CustomImage => "Custom Image";
        public static string EnableFailsafe => "Enable failsafe";
        public static string EnableFailsafeToolTip => "Keep outputs running if the program stops";
        public static string Encapsulation => "Encapsulation";
        public static string FlipHorizontal => "Flip Horizontal";
        public static string FlipVertical => "Flip Vertical";
        public static string Grab_AddGrabSource => "Add grab source";
        public static string ImportMediaUndreadable => "The media file cannot be read.";
        public static string InfoMsg22 => "Choose the source, format and audio of each output.";
        public static string InfoMsg_GeneralTitle => "Information";
        public static string Inputs => "Inputs";
        public static string LeftHalf => "Left Half";
        public static string NinetyDegrees => "90°";
        public static string None => "None";
        public static string OneHundredandEightyDegrees => "180°";
        public static string OtherRecorders => "Recorders";
        public static string OutputConfigPanel_Audio => "Audio";
        public static string OutputConfigPanel_Follow1 => "Follow 1";
        public static string OutputConfigPanel_Follow2 => "Follow 2";
        public static string OutputConfigPanel_Follow3 => "Follow 3";
        public static string OutputConfigPanel_Follow4 => "Follow 4";
        public static string OutputConfigPanel_FrameBuffers => "Frame Buffers";
        public static string OutputConfigPanel_Gain => "Gain";
        public static string OutputConfigPanel_ME_Preview => "ME Preview";
        public static string OutputConfigPanel_ME_Program => "ME Program";
        public static string OutputConfigPanel_MediaPlayers => "Media Players";
        public static string OutputConfigPanel_MixEffects => "Mix Effects";
        public static string OutputConfigPanel_Out => "Output";
        public static string OutputConfigPanel_Outputs => "Outputs";
        public static string OutputConfigPanel_OutputsToolTip => "Output settings";
        public static string OutputConfigPanel_ProgramClean => "Program (Clean)";
        public static string OutputConfigPanel_Sync => "Sync";
        public static string OutputConfigPanel_Video => "Video";
        public static string OutputExpandDisplay => "Expand";
        public static string OutputRotationCropTooltip => "Rotation and crop";
        public static string Overlap => "Overlap";
        public static string Preview => "Preview";
        public static string Program => "Program";
        public static string RealTimeClock => "Real-time clock";
        public static string Recording_RecordingName => "Recording name";
        public static string Recording_VideoRecordingTitle => "Video recording";
        public static string RightHalf => "Right Half";
        public static string Section => "Section";
        public static string SettingsTitleEdidVideoAudio => "Format";
        public static string Signal => "Signal";
        public static string TopHalf => "Top Half";
        public static string TopLeft => "Top Left";
        public static string TopRight => "Top Right";
        public static string TwoHundredandSeventyDegrees => "270°";
        public static string Vectorscope => "Vectorscope";
        public static string Waveform => "Waveform";
    }
}
