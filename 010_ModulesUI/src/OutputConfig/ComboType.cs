namespace Modules.UI.OutputConfig
{
    /// <summary>What a combo of an output row picks (OutputConfigRowControl.ComboType).</summary>
    public enum ComboType
    {
        None,
        VideoSource,
        AudioSource,
        SignalType,
        ConnectionType,
        Rotation
    }
}
