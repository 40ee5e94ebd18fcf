using FrameWork.Communication3.CLR;
using System.Linq;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// An interface for content that will appear in the Preset Dock
    /// </summary>
    public interface I_TabWithPresets
    {
        /// <summary>
        /// This method is called by the PresetDock after the content has been used to save something.
        /// 
        /// This method allows the content to create a thumbnail, and assign it as the Thumb property on the Preset
        /// argument (pli)
        /// </summary>
        /// <param name="pli"></param>
        void GenerateThumbnailForPreset(Preset pli);

        /// <summary>
        /// This method is called by the PresetDock to allow the content to save state to disk using the preset XML
        /// that's associated with the PresetListItem argument (pli)
        /// </summary>
        /// <param name="pli"></param>
        void SaveToPreset(Preset pli);

        /// <summary>
        /// this method is called by the PresetDock to allow the content to load state from disk using the preset
        /// XML that's associated with the PresetListItem argument (pli)
        /// </summary>
        /// <param name="pli"></param>
        bool LoadFromPreset(Preset pli);
        /// <summary>
        /// Tags the content will accept from a preset.
        /// </summary>
        string[] AcceptableTags { get; }
        bool IsPresetXml { get; }

    }
}
