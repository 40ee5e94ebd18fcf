using System.Windows;
using System.Windows.Controls;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// One channel's fader with its VU meter. The meter is redrawn by UpdateRender, which the owner
    /// calls from its render timer.
    /// </summary>
    public class SingleFaderControl : Slider
    {
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level", typeof(double), typeof(SingleFaderControl), new PropertyMetadata(0.0));

        private double m_RenderedLevel = double.NaN;

        public SingleFaderControl()
        {
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// The meter's level.
        /// </summary>
        public double Level
        {
            get { return (double)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }

        /// <summary>
        /// Redraws the meter when its level moved since the last render; returns the number of meters
        /// redrawn.
        /// </summary>
        public int UpdateRender()
        {
            if (Level.Equals(m_RenderedLevel))
                return 0;
            m_RenderedLevel = Level;
            InvalidateVisual();
            return 1;
        }
    }
}
