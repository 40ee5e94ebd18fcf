/*
 * Holds the settings of one output row (video source, audio source, signal type, connection type,
 * rotation and several flags) and saves them to and loads them from an output_config_row XML
 * element. The constructor builds the row's choice lists while IsLoading is true: signal types
 * come from the switcher's resolution, frame rate and output position, and audio names and source
 * menu items are built as well. While IsLoading is true, setters raise PropertyChanged but
 * OnChanged stays silent; Loaded fires when IsLoading turns false. Index properties bound to lists
 * resolve into value properties, such as VideoSourceIndex to VideoSource and AudioSourceIndex to
 * AudioSource, and those raise Changed with an OutputConfigChangeType. The video source is also
 * kept by name in _sourceName so UpdateVideoSource can rebind it later, and for network rows that
 * name is mirrored into mixN_output_source shortcut state.
 */
namespace Modules.UI.OutputConfig
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Linq;

    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.IsoMonitors;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.Shortcuts;
    using Components.UI.Switcher;
    using Components.UI.VideoControls.Interfaces;

    using Framework.UI;
    using Framework.UI.Video.Network.Output;

    public class OutputConfigRow : DependencyObject, IOutputConfigRow, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared row with no indices set; the template selector compares against this exact
        /// instance to show a separator.
        /// </summary>
        public static OutputConfigRow Empty { get; private set; }

        static OutputConfigRow()
        {
            Empty = new OutputConfigRow();
        }

        protected void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private OutputConfigRow()
        {
        }

        public OutputConfigRow(
            int index,
            IEnumerable<Source> sourcesList,
            int[] followSourceIndices,
            IEnumerable<ConnectionFormat> formats,
            IEnumerable<string> signalTypes,
            IConfiguresAudioOutputs audioOutputMgr,
            Output netOutput,
            bool isMain,
            int? physicalIndex,
            int? netIndex,
            int? outputIndex,
            int? hdmiIndex, bool isReturnOptions = false, bool isFollower=false)
        {
            // Setters called from here on raise no Changed event, because OnChanged returns while
            // IsLoading is true.
            IsLoading = true;
            RowIndex = index;
            SourcesList = sourcesList.ToArray();
            FollowSourceIndices = followSourceIndices;
            Formats = formats;
            SignalTypes = signalTypes;
            AudioOutputMgr = audioOutputMgr;
            NetworkOutput = netOutput;
            IsMainOutput = isMain;
            PhysicalOutputIndex = physicalIndex;
            NetworkOutputIndex = netIndex;
            OutputIndex = outputIndex;
            HDMIIndex = hdmiIndex;
            IsReturnOptions = isReturnOptions;
            IsFollower = isFollower;

            var signalTypesLow = new List<string>();

            // Nullable comparisons with a null physicalIndex are false, so such a row counts as
            // HDMI only through the resolution or HDMIOnly tests. For example, physicalIndex 4
            // gives true, while 2 gives false unless YRes is below 720 or HDMIOnly is set.
            var isHDMI = (physicalIndex < 2 || physicalIndex > 3 && physicalIndex < 6) || SwitcherProperties.YRes < 720 || OutputConfigPanel.HDMIOnly;
            // Rounds the frame rate up, so 59.94 becomes 60 and 23.98 becomes 24, which makes the
            // 50/60/30/24 tests below match fractional rates.
            var fr = (int)Math.Ceiling(SwitcherProperties.Framerate);
            var outputStrings = new List<string>();
            if (SwitcherProperties.YRes >= 720)
                outputStrings.Add("720p");

            if (SwitcherProperties.YRes >= 1080)
			{
                // Inside this block YRes is at least 1080, so the first entry is 1080i for an
                // interlaced switcher and 1080p otherwise.
                outputStrings.Add(SwitcherProperties.Interlaced || SwitcherProperties.YRes == 720 && (fr == 50 || fr == 60) ? "1080i" : "1080p");

                // A progressive switcher at 50 or 60 fps can also offer 1080i when the panel
                // supports interlaced output.
                if (!SwitcherProperties.Interlaced && (fr == 60 || fr == 50) && OutputConfigPanel.SupportsInterlaced)
                    outputStrings.Add("1080i");
			}

            // Without AllowAll4KOutputs, only outputs whose OutputIndex is a multiple of four get
            // 2160p. OutputIndex 4 qualifies, and 5 or a null index does not.
            if (SwitcherProperties.YRes >= 2160 &&
                (OutputConfigPanel.AllowAll4KOutputs||
                (OutputIndex is int && OutputIndex % 4 == 0)))
                outputStrings.Add("2160p");

            // SD choices are offered only on HDMI-capable rows and never when the rounded rate is
            // 24.
            if (fr != 24 && isHDMI)
            {
                // Progressive SD is offered to non-physical rows, HDMI rows and HDMI-only panels,
                // and to physical rows on a progressive switcher at 30 fps. PAL selects 576 over
                // 480.
                if (PhysicalOutputIndex == null || HDMIIndex != null || OutputConfigPanel.HDMIOnly || !SwitcherProperties.Interlaced && PhysicalOutputIndex != null && fr == 30)
                    outputStrings.Add(SwitcherProperties.PAL ? "576p" : "480p");

                if (!OutputConfigPanel.HDMIOnly && OutputConfigPanel.SupportsInterlacedSD)
                    outputStrings.Add(SwitcherProperties.PAL ? "576i" : "480i");
            }

            // Keeps the order of the supplied signalTypes but drops any the switcher cannot
            // produce. On an HD switcher, interlaced SD becomes two aspect entries: with NTSC at
            // YRes 1080, "480i" yields "480i (4:3)" and "480i (16:9)".
            foreach (var signalType in signalTypes)
            {
                if (!outputStrings.Any(x => x == signalType))
                    continue;
                if (SwitcherProperties.YRes >= 720 && ((SwitcherProperties.PAL && signalType == "576i") || (!SwitcherProperties.PAL && signalType == "480i")))
                {
                    if (!isHDMI)
                        continue;
                    signalTypesLow.Add(string.Format("{0} (4:3)", signalType));
                    signalTypesLow.Add(string.Format("{0} (16:9)", signalType));
                }
                else
                    signalTypesLow.Add(signalType);
            }

            // "Session" heads the list except on a 4K switcher for an output that cannot carry
            // 2160p. It uses the same multiple-of-four rule as above.
            if (SwitcherProperties.YRes < 2160 ||
                OutputConfigPanel.AllowAll4KOutputs || (OutputIndex is int && OutputIndex % 4 == 0))
                SignalTypeStrings = new[] { "Session" }.Concat(signalTypesLow).ToArray();
            else
                SignalTypeStrings = signalTypesLow.ToArray();
            // Picks the first entry, which is "Session" when it was prepended, as the default;
            // SignalTypeIndex remains 0 to match.
            SignalType = SignalTypeStrings[0];


            // ConnectionTypeIndex 0 means component, matching ConnectionTypeIsComponent = value ==
            // 0 below.
            ConnectionTypeStrings = new[] { "component", "y/c" };

            

            // The combo only serves to build menu items. VideoSourceIndex and SetVideoSource read
            // each item's int Tag as an index into SourcesList.
            var combo = new HierarchicalCombo();
            OutputConfigRowControl.InitSourceCombo(this, null, combo);
            SourceItems = combo.Items;

            var audioNames = new List<string>();

            var onlyMaster = StreamingIndex is int;

            // Audio names are ordered master, aux1..auxN, then input1..inputM. With 2 aux audios
            // and 3 IP inputs, index 3 is "input1". AudioSourceIndex indexes this array.
            audioNames.Add("master");

            for (var i = 0; i < Constants.NumberOfAuxAudios; i++)
                audioNames.Add("aux" + (i + 1));

            // IP inputs are listed only when onlyMaster is false and an audio output manager was
            // supplied.
            if (!onlyMaster && audioOutputMgr != null)
                for (var j = 0; j < audioOutputMgr.NumIpInputs; j++)
                    audioNames.Add("input" + (j + 1));

            AudioNames = audioNames.ToArray();

            // Network rows start with their shortcut state at "Program". The key is one-based, so
            // NetworkOutputIndex 0 writes "mix1_output_source".
            if (NetworkOutputIndex is int)
                Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex.Value + 1),
                                                              "Program");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string[] SignalTypeStrings { get; private set; }
        public string[] ConnectionTypeStrings { get; private set; }

        private ObservableCollection<string> _AudioInputNames;

        public ObservableCollection<string> AudioInputNames
        {
            get { return _AudioInputNames; }
            set { _AudioInputNames = value; }
        }

        public event EventHandler Loaded;

        internal HierarchicalCombo VideoSourceCombo { get; set; }

        public Source[] SourcesList { get; private set; }

        internal MenuItem[] SourceItems { get; set; }

        internal MenuItem AlphaMenuItem { get; set; }

        internal MenuItem MixMinusMenuItem { get; set; }

        public int[] FollowSourceIndices { get; private set; }

        public IEnumerable<ConnectionFormat> Formats { get; private set; }

        public IEnumerable<string> SignalTypes { get; private set; }

        public string[] AudioNames { get; private set; }

        public int RowIndex { get; private set; }

        private string _rowTitle;

        /// <summary>
        /// Setting a new title also renames the network output (label and id) when it is non-empty.
        /// It then grows the shared OutputList so RowIndex is valid and sets that entry's
        /// DisplayName. It raises no Changed event.
        /// </summary>
        public string RowTitle
        {
            get { return _rowTitle; }
            set
            {
                if (_rowTitle == value) return;
                _rowTitle = value;
                if (!string.IsNullOrEmpty(_rowTitle) && NetworkOutput != null)
                {
                    NetworkOutput.Label = _rowTitle;
                    NetworkOutput.Id = _rowTitle;
                }

                var outputList = OutputList.Instance;
                outputList.GrowToIndex(RowIndex);
                outputList[RowIndex].DisplayName = _rowTitle;

                OnPropertyChanged("RowTitle");
            }
        }

        public bool IsMainOutput
        { get; set; }
        public bool IsFollower
        { get; set; }

        public int? OutputIndex { get; set; }

        public int? NetworkOutputIndex { get; set; }

        public int? PhysicalOutputIndex { get; private set; }

        public XElement OutputXelement { get; internal set; }

        public int? HDMIIndex { get; set; }

        public int? CaseDisplayIndex { get; set; }

        public int? StreamingIndex { get; set; }

        public bool IsReturnOptions { get; set; }

        public bool HasVideo { get; set; }

        public bool HasAudio { get; set; }

        public bool HasSignalType { get; set; }

        public bool HasConnectionType { get; set; }

        private bool _isDisabled;

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                _isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        private bool _isSourceDisabled;

        public bool IsSourceDisabled
        {
            get { return _isSourceDisabled; }
            set
            {
                _isSourceDisabled = value;
                OnPropertyChanged("IsSourceDisabled");
            }
        }

        private bool _isAlphaEnabled;

        /// <summary>
        /// Has no equality guard, so every assignment after loading raises Changed with SignalType,
        /// even when the value is unchanged.
        /// </summary>
        public bool IncludeAlpha
        {
            get { return _isAlphaEnabled; }
            set
            {
                _isAlphaEnabled = value;
                OnPropertyChanged("IncludeAlpha");
                OnChanged(OutputConfigChangeType.SignalType);
            }
        }


        private bool _isMixMinusEnabled=true;

        /// <summary>
        /// Has no equality guard either; each assignment after loading reports an AudioSource
        /// change.
        /// </summary>
        public bool MixMinusEnabled
        {
            get { return _isMixMinusEnabled; }
            set
            {
                _isMixMinusEnabled = value;
                OnPropertyChanged("MixMinusEnabled");
                OnChanged(OutputConfigChangeType.AudioSource);
            }
        }

        private IsoMonitorLayout _caseDisplayIso;

        public IsoMonitorLayout CaseDisplayIso
        {
            get { return _caseDisplayIso; }
            set
            {
                _caseDisplayIso = value;
                OnPropertyChanged("CaseDisplayIso");
            }
        }

        public bool AuxAudio { get; set; }

        private bool _enabled;

        /// <summary>
        /// Changed is suppressed while loading, but the macro shortcut below is still sent. It
        /// carries RowIndex and the value as "True" or "False".
        /// </summary>
        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                OnPropertyChanged("IsEnabled");
                OnChanged(OutputConfigChangeType.Enbaled);

                var sh = new ShortcutEventArgs();
                sh.ShortcutName = "set_output_config_settings";
                sh.SetValue("output_index", RowIndex);
                sh.SetValue("settings_name", "enabled");
                sh.SetValue("settings_value", value.ToString());

                Shortcuts.GetShortcuts().SendShortcutToMacro(sh.ShortcutName, sh);
            }
        }

        public bool SupportsAudio
        {
            get { return Constants.SupportsAudio; }
        }

        private bool isSD;


        /// <summary>
        /// Backs MEClean; a change is reported as a VideoSource change.
        /// </summary>
        private bool meclean;

        public bool MEClean
        {
            get { return meclean; }
            set
            {
                if (value == meclean) return;
                meclean = value;
                OnPropertyChanged("MEClean");
                OnChanged(OutputConfigChangeType.VideoSource);
            }
        }

        private bool _agc;

        public bool AGC
        {
            get { return _agc; }
            set
            {
                if (value == _agc) return;
                _agc = value;
                OnPropertyChanged("AGC");
            }
        }

        private IColorInputSource _videoColorSource;

        /// <summary>
        /// Selecting a colour source stores its name as "color:{Index}", which UpdateVideoSource
        /// parses back. Setting null leaves the previous name in place. Unlike VideoSource, this
        /// writes the shortcut state without lowercasing it.
        /// </summary>
        public IColorInputSource VideoColorSource
        {
            get { return _videoColorSource; }
            internal set
            {
                if (value == _videoColorSource) return;
                _videoColorSource = value;
                if (value != null) _sourceName = string.Format("color:{0}", value.Index);
                OnPropertyChanged("VideoColorSource");
                OnChanged(OutputConfigChangeType.VideoSource);
                if (!String.IsNullOrEmpty(_sourceName) && NetworkOutputIndex is int)
                    Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex.Value + 1), _sourceName);
            }
        }

        /// <summary>
        /// The name under which the current video source is saved and later rebound by
        /// UpdateVideoSource. LoadState may set it directly from the "video_source_name" attribute.
        /// </summary>
        internal

        string _sourceName;

        private Source _source;

        /// <summary>
        /// The name is updated only when no colour source is selected, so a colour choice keeps its
        /// "color:N" name. Null maps to "Program", a source without a column to its InternalName,
        /// otherwise to Column.Id. The shortcut state gets the lowercased name, such as "program".
        /// </summary>
        public Source VideoSource
        {
            get { return _source; }
            internal set
            {
                if (value == _source) return;
                _source = value;
                if (_videoColorSource == null) _sourceName = value == null ? "Program" : value.Column == null ? value.InternalName : value.Column.Id;
                OnPropertyChanged("VideoSource");
                OnChanged(OutputConfigChangeType.VideoSource);
                if (!string.IsNullOrEmpty(_sourceName) && NetworkOutputIndex is int)
                    Shortcuts.GetShortcuts().SetState(string.Format("mix{0}_output_source", NetworkOutputIndex.Value + 1), _sourceName.ToLower());
            }
        }

        private int _sourceIndex;

        /// <summary>
        /// The index is stored and announced even when it cannot be resolved. VideoSource changes
        /// only when no colour source is selected, the index is within SourceItems and that item's
        /// Tag is an int. For example, item 3 with Tag 5 selects SourcesList[5].
        /// </summary>
        public int VideoSourceIndex
        {
            get { return _sourceIndex; }
            set
            {
                if (value == _sourceIndex) return;
                _sourceIndex = value;
                OnPropertyChanged("VideoSourceIndex");
                if (_videoColorSource != null || SourceItems == null || !(value >= 0 && value < SourceItems.Length))
                    return;
                if (!(SourceItems[value].Tag is int)) return;
                VideoSource = SourcesList[(int)SourceItems[value].Tag];
            }
        }

        private int _audioIndex;

        private string _audio;

        public string AudioSource
        {
            // A null backing value reads as "master", so consumers and SaveState always see a
            // name.
            get { return _audio??"master"; }
            internal set
            {
                if (value == _audio) return;
                _audio = value;
                OnPropertyChanged("AudioSource");
                OnChanged(OutputConfigChangeType.AudioSource);
            }
        }

        public int AudioSourceIndex
        {
            get { return _audioIndex; }
            set
            {
                if (value == _audioIndex) return;
                _audioIndex = value;
                OnPropertyChanged("AudioSourceIndex");
                // Out-of-range indices, including -1 from an empty selection, fall back to
                // "master" rather than throwing.
                AudioSource = value >= 0 && value < AudioNames.Length ? AudioNames[value] : "master";
            }
        }
        
        /// <summary>
        /// CanSelectConnectionType is derived from this flag, so its binding is refreshed here too.
        /// </summary>
        public bool SignalTypeIsSD
        {
            get { return isSD; }
            set
            {
                if (value == isSD) return;
                isSD = value;
                OnPropertyChanged("SignalTypeIsSD");
                OnPropertyChanged("CanSelectConnectionType");
            }
        }

        private bool connectionTypeComponent;

        private string _signalType;

        public string SignalType
        {
            get { return _signalType; }
            internal set
            {
                if (value == _signalType) return;
                _signalType = value;
                OnPropertyChanged("SignalType");
                OnChanged(OutputConfigChangeType.SignalType);
            }
        }

        private int _signalTypeIndex;

        public int SignalTypeIndex
        {
            get { return _signalTypeIndex; }
            set
            {
                if (value == _signalTypeIndex) return;
                _signalTypeIndex = value;
                OnPropertyChanged("SignalTypeIndex");
                // An index outside SignalTypeStrings leaves SignalType at its previous value.
                if (value >= 0 && value < SignalTypeStrings.Length)
                    SignalType = SignalTypeStrings[value];
            }
        }

        private bool _overlap;

        public bool Overlap
        {
            get { return _overlap; }
            set
            {
                if (value == _overlap) return;
                _overlap = value;
                OnPropertyChanged("Overlap");
                OnChanged(OutputConfigChangeType.Rotation);
            }
        }

        private OutputConfigPanel.RotationType _rotation;

        public OutputConfigPanel.RotationType Rotation
        {
            get { return _rotation; }
            set
            {
                if (value == _rotation) return;
                _rotation = value;
                OnPropertyChanged("Rotation");
                OnChanged(OutputConfigChangeType.Rotation);
            }
        }

        private int _rotationIndex;

        public int RotationIndex
        {
            get { return _rotationIndex; }
            set
            {
                if (value == _rotationIndex) return;
                _rotationIndex = value;
                OnPropertyChanged("RotationIndex");
                // Out-of-range indices leave Rotation unchanged, as with the other index setters.
                if (value >= 0 && value < OutputConfigPanel.Rotations.Length)
                    Rotation = OutputConfigPanel.Rotations[_rotationIndex];
            }
        }

        public bool CanSelectConnectionType
        {
            // Only SD signal types allow a connection choice, and on main outputs only when the
            // switcher itself is below 720 lines.
            get { return SignalTypeIsSD && (!IsMainOutput || SwitcherProperties.YRes < 720); }
        }

        public bool ConnectionTypeIsComponent
        {
            get { return connectionTypeComponent; }
            internal set
            {
                if (value == connectionTypeComponent) return;
                connectionTypeComponent = value;
                OnPropertyChanged("ConnectionTypeIsComponent");
                OnChanged(OutputConfigChangeType.ConnectionType);
            }
        }

        private int _connectionTypeIndex;

        public int ConnectionTypeIndex
        {
            get { return _connectionTypeIndex; }
            set
            {
                if (value == _connectionTypeIndex) return;
                _connectionTypeIndex = value;
                OnPropertyChanged("ConnectionTypeIndex");
                // Index 0 is "component" and any other index, such as 1 for "y/c", clears the
                // flag.
                ConnectionTypeIsComponent = value == 0;
            }
        }

        public bool Is4KCapable
        {
            // Uses the same multiple-of-four test as the constructor's 2160p choice, but ignores
            // AllowAll4KOutputs and requires a 4K switcher.
            get { return (SwitcherProperties.YRes >= 2160 && OutputIndex is int && OutputIndex % 4 == 0); }
        }

        public IConfiguresAudioOutputs AudioOutputMgr { get; private set; }

        public bool DeserializedVideoSource { get; private set; }

        public void LoadState(XElement element)
        {
            // Reads only the attributes that are present and leaves the other properties as they
            // are. The (int) and (bool) casts throw if an attribute holds text they cannot parse.
            if (element == null) return;


            if (element.Attribute("video_source_index") != null)
            {
                VideoSourceIndex = (int)element.Attribute("video_source_index");
                DeserializedVideoSource = true;
            }

            // Runs after VideoSourceIndex so the saved name overrides whatever name the
            // VideoSource setter derived. UpdateVideoSource then rebinds by this name.
            if (element.Attribute("video_source_name") != null)
                _sourceName = (string)element.Attribute("video_source_name");

            if (element.Attribute("audio_source_index") != null)
                AudioSourceIndex = (int)element.Attribute("audio_source_index");

            // Likewise applied after the index, so a saved audio name wins over the name looked up
            // by index.
            if (element.Attribute("audio_source_name") != null)
                AudioSource = (string)element.Attribute("audio_source_name");

            if (element.Attribute("signal_type_index") != null)
                SignalTypeIndex = (int)element.Attribute("signal_type_index");
            if (element.Attribute("connection_type_index") != null)
                ConnectionTypeIndex = (int)element.Attribute("connection_type_index");
            if (element.Attribute("rotation_index") != null)
                RotationIndex = (int)element.Attribute("rotation_index");
            if (element.Attribute("overlap") is XAttribute)
                Overlap = (bool)element.Attribute("overlap");
            if (element.Attribute("enabled") is XAttribute)
                IsEnabled = (bool)element.Attribute("enabled");
            if (element.Attribute("me_clean") is XAttribute)
                MEClean = (bool)element.Attribute("me_clean");

            // Gain is restored only for streaming and return-options rows, which are the rows
            // SaveState writes it for. AGC is restored for streaming rows only.
            if ((StreamingIndex is int||IsReturnOptions) && element.Attribute("gain") is XAttribute)
                Gain = FixedConvert.ToDouble((string)element.Attribute("gain"));
            if (StreamingIndex is int && element.Attribute("agc") is XAttribute)
                AGC = (bool)element.Attribute("agc");

            // Re-applies the signal type from the index in case the index setter skipped it
            // because the value was unchanged.
            if (SignalTypeIndex >= 0 && SignalTypeIndex < SignalTypeStrings.Length)
                SignalType = SignalTypeStrings[SignalTypeIndex];

            if (OutputConfigPanel.SupportsOutputAlpha && element.Attribute("include_alpha") != null)
                IncludeAlpha = (bool)element.Attribute("include_alpha");
        }

        public XElement SaveState()
        {
            // XAttribute writes bools as "true"/"false" and ints as digits, which the casts in
            // LoadState read back.
            var xml = new XElement("output_config_row",
                                   new XAttribute("video_source_index", VideoSourceIndex),
                                   new XAttribute("video_source_name", _sourceName??string.Empty),
                                   new XAttribute("me_clean", MEClean),
                                   new XAttribute("audio_source_index", AudioSourceIndex),
                                   new XAttribute("audio_source_name", AudioSource??"master"),
                                   new XAttribute("signal_type_index", SignalTypeIndex),
                                   new XAttribute("connection_type_index", ConnectionTypeIndex),
                                   new XAttribute("rotation_index", RotationIndex),
                                   new XAttribute("overlap", Overlap),
                                   new XAttribute("enabled", IsEnabled)
                                   );

            // A streaming row that is also a return-options row writes "gain" only once, since
            // XElement throws on duplicate attribute names.
            if (StreamingIndex is int)
                xml.Add(new XAttribute("gain", Gain), new XAttribute("agc", AGC));
            // Return-options rows never save include_alpha. Other rows save it only when the panel
            // supports output alpha, mirroring the check in LoadState.
            if (IsReturnOptions)
            {
                if (!(StreamingIndex is int))
                    xml.Add(new XAttribute("gain", Gain));
            }
            else if (OutputConfigPanel.SupportsOutputAlpha)
                xml.Add(new XAttribute("include_alpha", IncludeAlpha));

            return xml;
        }

        private bool _loading = true;

        /// <summary>
        /// Loaded fires only on the change to false, so it signals the end of loading once per
        /// transition.
        /// </summary>
        public bool IsLoading
        {
            get { return _loading; }
            internal set
            {
                if (value == _loading) return;
                _loading = value;
                OnPropertyChanged("IsLoading");
                if (!value && Loaded != null)
                    Loaded(this, new EventArgs());
            }
        }

        private double _vulevel;

        public double VULevel
        {
            get { return _vulevel;}
            set {
                if (value == _vulevel)
                    return;
                _vulevel = value;
                OnPropertyChanged("VULevel");
            }
        }

        /// <summary>
        /// Default gain used until LoadState reads a "gain" attribute.
        /// </summary>
        private double _gain=0.25118864315095796;

        public double Gain
        {
            get { return _gain;}
            set {
                if (value == _gain)
                    return;
                _gain = value;
                OnPropertyChanged("Gain");
            }
        }

        public bool IsProgram { get; set; }

        public bool IsPreview { get; set; }

        public Output NetworkOutput { get; set; }

        public event EventHandler<ChangeEventArgs> Changed;

        public event EventHandler Changing;

        protected void OnChanged(OutputConfigChangeType changeType)
        {
            // Suppresses Changed during construction and loading so that restoring state does not
            // look like user edits.
            if (IsLoading) return;
            if (Changed != null)
                Changed(this, new ChangeEventArgs(changeType));
        }

        protected void OnChanging()
        {
            if (Changing != null)
                Changing(this, new EventArgs());
        }

        /// <summary>
        /// Re-resolves the saved source name against a new source list. If the name is empty or the
        /// list is null, nothing changes.
        /// </summary>
        internal void UpdateVideoSource(ObservableCollection<Source> sourceList)
        {
            if (string.IsNullOrEmpty(_sourceName) || sourceList == null)
                return;

            // For "color:2", colour source 2 is selected first, so the VideoSource setter below
            // keeps the "color:2" name. The source is then the one whose column id matches the
            // colour's named input, ignoring case. A non-numeric suffix or an index past the end
            // changes nothing.
            if (_sourceName.StartsWith("color:"))
            {
                int i;
                if (!int.TryParse(_sourceName.Substring("color:".Length), out i) || ColorGroupInputs.Instance.ColorSources.Length <= i)
                    return;

                VideoColorSource = ColorGroupInputs.Instance.ColorSources[i];
                VideoSource = sourceList.FirstOrDefault(x => x.Column != null && string.Compare(x.Column.Id, VideoColorSource.AvailableNamedInput, true) == 0);
            }
            else
            {
                // Clearing the colour source first lets VideoSource update the name again.
                // Matching ignores case and tries column id and bus name, and on return-options
                // rows also the source's InternalName. If nothing matches, VideoSource becomes
                // null and, unless it already was, the name turns to "Program".
                VideoColorSource = null;
                VideoSource = sourceList.FirstOrDefault(x => x.Column != null && string.Compare(x.Column.Id, _sourceName, true) == 0 || x.Bus != null && string.Compare(x.Bus.InternalName, _sourceName, true) == 0 || IsReturnOptions && string.Compare(x.InternalName, _sourceName, true) == 0);
            }
        }

        internal void SetVideoSource(Source source)
        {
            // Finds the source's position in SourcesList and then the menu item tagged with that
            // position. Setting VideoSourceIndex resolves it back to the source; if either lookup
            // fails nothing changes.
            var i = SourcesList.ToList().IndexOf(source);
            if (i < 0)
                return;

            for (var j = 0; j < SourceItems.Length; j++)
            {
                if (!(SourceItems[j].Tag is int)
                    || (int)SourceItems[j].Tag != i) continue;

                VideoSourceIndex = j;
                return;
            }
        }

        public class ChangeEventArgs : EventArgs
        {
            public ChangeEventArgs(OutputConfigChangeType changeType)
            {
                ChangeType = changeType;
            }

            public OutputConfigChangeType ChangeType { get; set; }
        }

        /// <summary>
        /// Values are distinct bits so they can be combined, though OnChanged is only called with
        /// single values here.
        /// </summary>
        [Flags]
        public enum OutputConfigChangeType
        {
            None = 0,
            VideoSource = 1,
            AudioSource = 2,
            SignalType = 4,
            ConnectionType = 8,
            Enbaled = 16,
            Rotation = 32
        }
    }
}
