using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An interface for controls that display thumbnails and allow for custom preview initialization
    /// </summary>
    public interface I_PreviewHandler
    {
        /// <summary>
        /// Event that triggers when a preview is created
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPreviewLoaded(object sender, EventArgs e);
    }
}
