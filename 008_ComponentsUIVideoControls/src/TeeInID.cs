namespace Components.UI.VideoControls
{
    /// <summary>
    /// Enumeration of all available Tees with an audio VIDEO XPT in
    /// </summary>
    public enum TeeInID_Video
    {
        /// <summary>
        /// None is -1, so NDI_1 is 0 and Count is 9, usable as an array size.
        /// </summary>
        None = -1,
        NDI_1, NDI_2, NDI_3, NDI_4, NDI_5, NDI_6, NDI_7, NDI_8, NDI_9,
        Count
    }
    
    /// <summary>
    /// Enumeration of all available Tees with an XPT VIDEO out
    /// </summary>
    public enum TeeOutID_Video
    {
        /// <summary>
        /// Count is 17: 9 Swit entries plus 8 ExtHWOut entries.
        /// </summary>
        None = -1,
        Swit_1, Swit_2, Swit_3, Swit_4, Swit_5, Swit_6, Swit_7, Swit_8, Swit_9,
        ExtHWOut1, ExtHWOut2, ExtHWOut3, ExtHWOut4, ExtHWOut5, ExtHWOut6, ExtHWOut7, ExtHWOut8,
        Count
    }

    /// <summary>
    /// Enumeration of all available Tees with an XPT AUDIO input
    /// </summary>
    public enum TeeInID_Audio
    {
        /// <summary>
        /// Same layout as TeeInID_Video, so Count is 9.
        /// </summary>
        None = -1, 
        NDI_1, NDI_2, NDI_3, NDI_4, NDI_5, NDI_6, NDI_7, NDI_8, NDI_9,
        Count
    }

    /// <summary>
    /// Enumeration of all available Tees with an XPT audio out
    /// </summary>
    public enum TeeOutID_Audio
    {
        /// <summary>
        /// Count is 9, one per AudCtrl entry.
        /// </summary>
        None = -1,
        AudCtrl_1, AudCtrl_2, AudCtrl_3, AudCtrl_4, AudCtrl_5, AudCtrl_6, AudCtrl_7, AudCtrl_8, AudCtrl_9,
        Count
    }

}
