// Stand-in for the video controls' entry of a network source list (outside work in Components.UI.VideoControls).
namespace Components.UI.VideoControls
{
    public class DisplayNetItem
    {
        /// <summary>The network source shown.</summary>
        public object Item { get; set; }
    }
}
