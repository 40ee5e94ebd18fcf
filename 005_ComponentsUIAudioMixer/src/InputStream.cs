using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using Components.UI.Ext;

namespace Components.UI.AudioMixer
{
    /// <summary>
    /// One input of the audio mixer: mute, solo, levels, routing, follow sources and display name.
    /// </summary>
    public partial class InputStream : INotifyPropertyChanged
    {
        /// <summary>
        /// Master and the three aux outputs.
        /// </summary>
        private const int RoutingOutputs = 4;
        private const int MaxChannels = 8;

        private bool m_Mute;
        private bool m_Solo;
        private bool m_DisplayNameGreyed;
        private bool m_EnableUseVideoName;
        private string m_DisplayName;
        private double m_Pan0;
        private double m_Pan1;

        public InputStream(string id, bool isIpSource)
        {
            Id = id;
            IsIpSource = isIpSource;
            ShortcutsPrefix = id;
            m_DisplayName = id;
            for (int i = 0; i < RoutingOutputs; i++)
                RoutingMasks.Add(AudioMixer4.DefaultRoutingMatrix);
            for (int i = 0; i < MaxChannels; i++)
            {
                Gains.Add(0.0);
                IsNeuralVoiceIsolationEnabledChannel.Add(false);
            }
            // Follow edits are passed on only while SendFollowChanges is set.
            FollowSources.CollectionChanged += (s, e) =>
            {
                if (SendFollowChanges)
                    OnPropertyChanged(nameof(FollowSources));
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler DisplayNameGreyedChanged;
        public event EventHandler<AudioConfigRequestEventArgs> ConfigRequest;

        public string Id { get; }
        public bool IsIpSource { get; }
        public string ShortcutsPrefix { get; set; }
        public ExternalInputSourceController ConfigExternalInputSourceController { get; set; }

        /// <summary>
        /// Set by the mixer: clears the solos of every input but the sender.
        /// </summary>
        public EventHandler<ClearSoloEventArgs> ClearAllSolosButThis { get; set; }

        public bool Mute
        {
            get { return m_Mute; }
            set { Set(ref m_Mute, value, nameof(Mute)); }
        }

        public bool Solo
        {
            get { return m_Solo; }
            set { Set(ref m_Solo, value, nameof(Solo)); }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            set { Set(ref m_DisplayName, value, nameof(DisplayName)); }
        }

        public bool EnableUseVideoName
        {
            get { return m_EnableUseVideoName; }
            set { Set(ref m_EnableUseVideoName, value, nameof(EnableUseVideoName)); }
        }

        /// <summary>
        /// True while the display name is taken from the video source and cannot be edited.
        /// </summary>
        public bool DisplayNameGreyed
        {
            get { return m_DisplayNameGreyed; }
            set
            {
                if (Set(ref m_DisplayNameGreyed, value, nameof(DisplayNameGreyed)))
                    DisplayNameGreyedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [DefaultValue(0.0)]
        public double Pan0
        {
            get { return m_Pan0; }
            set { Set(ref m_Pan0, value, nameof(Pan0)); }
        }

        [DefaultValue(0.0)]
        public double Pan1
        {
            get { return m_Pan1; }
            set { Set(ref m_Pan1, value, nameof(Pan1)); }
        }

        /// <summary>
        /// Channel gains in dB.
        /// </summary>
        public ObservableCollection<double> Gains { get; } = new ObservableCollection<double>();

        /// <summary>
        /// One mask per output (master, aux 1 to 3): bit (8 * input channel + output channel) routes that
        /// input channel to that output channel.
        /// </summary>
        public ObservableCollection<ulong> RoutingMasks { get; } = new ObservableCollection<ulong>();

        public ObservableCollection<bool> IsNeuralVoiceIsolationEnabledChannel { get; } = new ObservableCollection<bool>();

        /// <summary>
        /// Column indexes of the video sources whose switching this input follows.
        /// </summary>
        public ObservableCollection<int> FollowSources { get; } = new ObservableCollection<int>();

        public bool SendFollowChanges { get; set; } = true;

        public void TriggerConfigRequest(AudioConfigRequestEventArgs args)
        {
            ConfigRequest?.Invoke(this, args);
        }

        public void RestoreGainDefaults()
        {
            for (int i = 0; i < Gains.Count; i++)
                Gains[i] = 0.0;
        }

        /// <summary>
        /// Sets the named property back to its default value.
        /// </summary>
        public void RestoreDefault(string propertyName, bool notifyMacros)
        {
            PropertyInfo property = GetType().GetProperty(propertyName);
            var value = property?.GetCustomAttribute<DefaultValueAttribute>()?.Value;
            if (value == null)
                return;
            property.SetValue(this, value);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private bool Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }
    }
}
