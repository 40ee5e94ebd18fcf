using System.Windows.Controls;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// One channel's fader with its VU meter. The meter is redrawn by UpdateRender, which the owner
    /// calls from its render timer.
    /// </summary>
    public class SingleFaderControl : Slider
    {
        public SingleFaderControl()
        {
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// Redraws the meter; returns the number of meters redrawn.
        /// </summary>
        public int UpdateRender()
        {
            InvalidateVisual();
            return 1;
        }
    }
}
