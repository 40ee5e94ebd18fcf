namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// A preset of the preset dock that content saves to, loads from and makes a thumbnail for.
    /// </summary>
    public class Preset
    {
    }
}
