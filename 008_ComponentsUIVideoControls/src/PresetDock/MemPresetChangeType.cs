using System.ComponentModel;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Defines types of changes to the local Mem Preset database
    /// </summary>
    public enum MemPresetChangeType
    {
        /// <summary>
        /// Each change type carries its lowercase word in a Description attribute.
        /// </summary>
        [Description("new")]
        Added,
       
        [Description("deleted")]
        Removed,

        [Description("updated")]
        Updated,

        [Description("renamed")]
        Renamed
    }
}
