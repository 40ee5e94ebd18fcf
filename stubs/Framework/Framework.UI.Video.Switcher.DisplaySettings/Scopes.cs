// Stand-in for the engine's scope (waveform and vectorscope) display settings (outside code): plain state.
using FrameWork.Data.Switcher;

namespace Framework.UI.Video.Switcher.DisplaySettings
{
    public class Scopes
    {
        public ScopeSettings Waveform { get; } = new ScopeSettings();
        public ScopeSettings Vectorscope { get; } = new ScopeSettings();
        public int ScopesRowNumber { get; set; }
        public display_settings.Types.scopes_visual_type.Types.scopes_source_enum ScopesType { get; set; }
        public int OutputNum { get; set; }

        public class ScopeSettings
        {
            public float Brightness { get; set; }
            public bool ShowSourceVideoColors { get; set; }
            public ScopeColor Color { get; } = new ScopeColor();
        }

        public class ScopeColor
        {
            public float Red { get; set; }
            public float Green { get; set; }
            public float Blue { get; set; }
        }
    }
}
