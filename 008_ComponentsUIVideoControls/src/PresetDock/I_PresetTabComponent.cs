using FrameWork.Communication3.CLR;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// An interface for items that are part of a tab--for sub-components that do not deal with the tab management themselves,
    /// but instead are managed by a listing control like PresetLayerControl
    /// </summary>
    public interface I_PresetTabComponent
    {
        /// <summary>
        /// Gets the XML for the component
        /// </summary>
        /// <returns></returns>
        XmlTree GetComponentXML();

        /// <summary>
        /// Sets the state of the component
        /// </summary>
        /// <param name="x"></param>
        void SetWithXML(XmlTree x);

        /// <summary>
        /// Resets the component to factory default
        /// </summary>
        void ResetComponentToDefaults();
    }
}
