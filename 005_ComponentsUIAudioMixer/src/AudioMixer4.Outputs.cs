// What the main window (010) uses of the audio mixer: the active preset's inputs and outputs with their fader levels
// and change events, the input names, the logical output of a row, the tee manager, and the audio outputs contract.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.AudioMixer
{
    public partial class AudioMixer4 : IConfiguresAudioOutputs
    {
        private AudioMixerConfiguration m_Config;
        private readonly Dictionary<string, OutputAudioConfig2> m_Outputs = new Dictionary<string, OutputAudioConfig2>();

        /// <summary>The mixer's configuration: its active preset holds the inputs and outputs.</summary>
        public AudioMixerConfiguration AudioMixerConfig => m_Config ?? (m_Config = new AudioMixerConfiguration(this));

        /// <summary>The display name of each input, in input order.</summary>
        public IList<string> InputNames => Inputs.Select(i => i.DisplayName).ToList();

        /// <summary>The tee manager that routes the mixer's sound.</summary>
        public Components.UI.VideoControls.TeeManager TeeManager { get; set; }

        /// <summary>The id of the output or input an audio row (of a preview's slider) stands for; null past the end.</summary>
        public string GetLogicalOutput(int audioRow)
        {
            var preset = AudioMixerConfig.ActivePreset;
            if (audioRow >= 0 && audioRow < preset.Outputs.Count) return preset.Outputs[audioRow].Id;
            int inputRow = audioRow - preset.Outputs.Count;
            return inputRow >= 0 && inputRow < preset.Inputs.Count ? preset.Inputs[inputRow].Id : null;
        }

        public int NumIpInputs => Inputs.Count(i => i.IsIpSource);
        public Dictionary<string, Tuple<double, double>> VuLookup { get; } = new Dictionary<string, Tuple<double, double>>();

        public bool IsMixMinusEnabled(string outputName)
        {
            OutputAudioConfig2 config;
            return m_Outputs.TryGetValue(outputName, out config) && config.Enabled;
        }

        public void SetAudioOutputs(OutputAudioConfig2 config)
        {
            m_Outputs[config.OutputName] = config;
        }
    }

    public partial class InputStream
    {
        private double m_FaderLevelDb;

        /// <summary>Position of the input in the mixer.</summary>
        public int Index { get; set; }
        public FrameWork.Data.AudioMixer.ui_configuration.Types.input_type InputType { get; set; }

        public double FaderLevelDb
        {
            get { return m_FaderLevelDb; }
            set
            {
                m_FaderLevelDb = value;
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs(AudioConfigChangedEventArgs.ChangedType.PreFaderLevel, Index));
            }
        }

        public event EventHandler<AudioConfigChangedEventArgs> InputChanged;
    }

    public class OutputStream
    {
        private double m_FaderLevelDb;

        public OutputStream(string id, int index)
        {
            Id = id;
            Index = index;
        }

        public string Id { get; }
        public int Index { get; }

        public double FaderLevelDb
        {
            get { return m_FaderLevelDb; }
            set
            {
                m_FaderLevelDb = value;
                OutputChanged?.Invoke(this, new AudioConfigChangedEventArgs(AudioConfigChangedEventArgs.ChangedType.PreFaderLevel, Index));
            }
        }

        public event EventHandler<AudioConfigChangedEventArgs> OutputChanged;
    }

    public class AudioMixerConfiguration
    {
        public AudioMixerConfiguration(AudioMixer4 mixer)
        {
            ActivePreset = new Preset(mixer.Inputs);
        }

        public Preset ActivePreset { get; }

        public class Preset
        {
            public Preset(ObservableCollection<InputStream> inputs)
            {
                Inputs = inputs;
            }

            public ObservableCollection<InputStream> Inputs { get; }
            public List<OutputStream> Outputs { get; } = new List<OutputStream>();
        }
    }

    public class AudioConfigChangedEventArgs : EventArgs
    {
        public enum ChangedType
        {
            PreMute,
            PreFaderLevel
        }

        public AudioConfigChangedEventArgs(ChangedType type, int index)
        {
            Type = type;
            Index = index;
        }

        public ChangedType Type { get; }
        public int Index { get; }
    }
}
