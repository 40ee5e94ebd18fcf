namespace Components.UI.VideoControls
{
    /// <summary>
    /// Enumerates the different types of Procamp.
    /// </summary>
    public enum ProcampType
    {
        /// <summary>
        /// The kind of source or output a procamp applies to.
        /// </summary>
        Input,
        VirtualInput,
        Output,
        Main,
        Vga,
        Preview,
        FrameBuffer  
    }
}
