namespace Components.UI.VideoControls
{
    /// <summary>
    /// these is reflecting the enum LiveMatteMode defined in layersAdapter
    /// </summary>
    public enum LiveMatteModeEnum
    {
        /// <summary>
        /// Values mirror LiveMatteMode in layersAdapter and must stay aligned.
        /// </summary>
        LiveMatte = 0,
        LiveMatteUltra = 1,
        LumaKeyer = 2
    }
}
