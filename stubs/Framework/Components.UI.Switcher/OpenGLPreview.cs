// Stand-in for the switcher library's preview monitor (outside code): what it shows is plain state.
using System;
using System.Collections.Generic;
using Framework.UI.Video.Switcher.DisplaySettings;

namespace Components.UI.Switcher
{
    public class OpenGLPreview : System.Windows.Controls.ContentControl
    {
        public const int VideoSourceOutput = 0;
        public const int VideoSourceClean = 1;
        public const int VideoSourceHwOutput = 2;
        public const int VideoSourceSimulated = 3;

        public PreviewVideoSource VideoSource { get; set; } = new PreviewVideoSource();

        /// <summary>Per output index, the kind and index of the source the preview shows for it.</summary>
        public Dictionary<int, Tuple<int, int>> Outputs { get; } = new Dictionary<int, Tuple<int, int>>();

        public event EventHandler AudioRowChanged;
        public event EventHandler MonitorSliderChanged;
        public event EventHandler OutputsChanged;

        /// <summary>Single-input sliders need that many mixer inputs; with none the slider is off.</summary>
        public void UpdateSupportsAudioSlider(int numInputs)
        {
            if (numInputs == 0)
                VideoSource.WindowSettings.SupportsAudioSlider = WindowSettings.AudioSliderType.None;
        }

        public void ProcessOutputChanged(int outputIndex, int videoSourceType, int videoSourceIndex)
        {
            Outputs[outputIndex] = Tuple.Create(videoSourceType, videoSourceIndex);
        }

        public class PreviewVideoSource
        {
            public int AudioRowNum { get; set; }
            public FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum AudioType { get; set; }
            public WindowSettings WindowSettings { get; } = new WindowSettings();
        }
    }
}
