namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// What kind of switcher column a monitor tile or the input settings panel shows.
    /// </summary>
    public enum IsoType
    {
        Unknown,
        Input,
        Simple,
        DDR,
        SilentDdr,
        AnyPlayer,
        MixeffEffect,
        FrameBuffer,
        Output,
        Full,
        Other
    }

    /// <summary>
    /// What a monitor tile shows: a switcher source, a scope, a still image or the clock. A tile
    /// in preview-monitor mode shows its LivePanel preset buttons.
    /// </summary>
    public enum IsoMode
    {
        None,
        Switcher,
        Image,
        Clock,
        PreviewMonitor
    }

    /// <summary>
    /// Where a monitor tile's picture comes from; IsoSourceIndex says which one of a kind.
    /// </summary>
    public enum IsoSource
    {
        None,
        Blank,
        Switcher,
        Preview,
        Program,
        ProgramClean,
        MultiviewProgram,
        MultiviewPreview,
        Output,
        Crosspoint,
        ColorGroup,
        me,
        MEPreview,
        MEFollow
    }

    /// <summary>
    /// The bus a monitor tile follows. The colour-group names match IsoColorGroup, so a "#Red"
    /// tag names both.
    /// </summary>
    public enum IsoBus
    {
        None,
        Program,
        ProgramClean,
        Preview,
        Me1Preview,
        Me1Follow,
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple
    }

    /// <summary>
    /// The colour groups of switcher sources, in their index order.
    /// </summary>
    public enum IsoColorGroup
    {
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple
    }

    /// <summary>
    /// The scope a monitor tile shows, or None for a picture.
    /// </summary>
    public enum ScopeType
    {
        None,
        Waveform,
        Vectorscope,
        PreviewScopes
    }
}
