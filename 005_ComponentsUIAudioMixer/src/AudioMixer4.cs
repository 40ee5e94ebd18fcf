using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Switcher;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// The audio mixer: one input stream per external audio input, with solos that exclude each other and
    /// the stream whose configuration is shown.
    /// </summary>
    public partial class AudioMixer4
    {
        /// <summary>
        /// Each input channel to the same output channel (bits 0, 9, 18 ... 63).
        /// </summary>
        public const ulong DefaultRoutingMatrix = 0x8040201008040201UL;

        public AudioMixer4(XElement config, List<ExternalInputSourceController> inputControllers, List<ExternalOutputSourceController> outputControllers)
        {
            for (int i = 0; inputControllers != null && i < inputControllers.Count; i++)
            {
                var input = new InputStream("Input" + (i + 1), true) { ConfigExternalInputSourceController = inputControllers[i], Index = i, InputType = FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.INPUT_EXTERNAL };
                input.ClearAllSolosButThis = ClearAllSolosBut;
                Inputs.Add(input);
            }
        }

        public static int NumChannels
        {
            get { return AudioProperties.NoChannels; }
        }

        public event EventHandler RequestHardwareConfigPopup;
        public event EventHandler DisplayNamesChanged;

        public ObservableCollection<InputStream> Inputs { get; } = new ObservableCollection<InputStream>();

        /// <summary>
        /// The stream whose configuration is shown; null when none is.
        /// </summary>
        public object ConfigDataContext { get; set; }

        public ColumnListSource ColumnListSource { get; } = new ColumnListSource();

        public void OpenHardwareConfig()
        {
            RequestHardwareConfigPopup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A stream that uses the video name shows its column's name, greyed; any other shows the name given
        /// (or keeps its own).
        /// </summary>
        public void UpdateDisplayName(InputStream stream, string name)
        {
            var column = ColumnList.GetColumnList().GetColumnById(stream.Id);
            bool useVideoName = stream.EnableUseVideoName && column != null;
            stream.DisplayName = useVideoName ? column.CustomLongName : name ?? stream.DisplayName;
            stream.DisplayNameGreyed = useVideoName;
            DisplayNamesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The mixer holds audio solos only, so both clear types clear the solos of the other inputs.
        /// </summary>
        private void ClearAllSolosBut(object sender, ClearSoloEventArgs e)
        {
            foreach (var input in Inputs)
            {
                if (input != sender)
                    input.Solo = false;
            }
        }
    }
}
