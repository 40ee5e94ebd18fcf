namespace Components.UI.VideoControls
{
    public class DisplayNetItem
    {
        /// <summary>The network source shown.</summary>
        public object Item { get; set; }
    }
}
