namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The crop and thumbnail sizes of an app, handed to the engine as XML.
    /// </summary>
    [System.Serializable]
    public class CropConfig
    {
        public int WndCropLeft { get; set; }
        public int WndCropTop { get; set; }
        public int WndCropRight { get; set; }
        public int WndCropBottom { get; set; }
        public int CallerCropLeft { get; set; }
        public int CallerCropTop { get; set; }
        public int CallerCropRight { get; set; }
        public int CallerCropBottom { get; set; }
        public int OutputThumbWidth { get; set; }
        public int OutputThumbHeight { get; set; }
    }
}
