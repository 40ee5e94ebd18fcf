// Stand-in for the engine's settings of one preview window (outside code): its audio slider, plain state.
namespace Framework.UI.Video.Switcher.DisplaySettings
{
    public class WindowSettings
    {
        public enum AudioSliderType
        {
            None,
            Input,
            Output
        }

        /// <summary>What the window's audio slider drives.</summary>
        public AudioSliderType SupportsAudioSlider { get; set; }

        /// <summary>The level the user set on the slider.</summary>
        public double AudioSliderDb { get; set; }

        /// <summary>The level the slider shows.</summary>
        public double AudioSliderDbVisual { get; private set; }

        public void UpdateAudioSliderDbVisual(double levelDb)
        {
            AudioSliderDbVisual = levelDb;
        }
    }
}
