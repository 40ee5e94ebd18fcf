/*
 * Builds the rows of an output configuration panel from settings, the switcher's bus and column
 * lists and the network output clones, and turns each row's choices into commands. Video source,
 * signal type, rotation, connection type and audio source become XML for the switcher, the output
 * hardware and the shared record model. Assigning AudioOutputMgr runs InitRows, which rebuilds the
 * shared source list, filters connection formats, creates the rows, restores session state and
 * then pushes every row once inside an output batch. After that, each row's Changed event reaches
 * RowChanged, which dispatches by change flag and then saves all rows to the session. Output
 * elements go through ConfigVideoOutput, which either queues them in the static batch dictionary
 * guarded by _batchConfigLock or sends them at once. Shortcut handlers set row properties, so they
 * follow the same Changed path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Framework.UI.Localization;
using Framework.UI;

using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.Entities;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.Services.Helpers;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Config;
using Components.UI.AudioMixer;
using Components.UI.Shortcuts;
using Components.UI.IsoMonitors;

using FrameWork.Versions.CLR;

using Framework.UI.Video.HardwareCodecs.Switcher;

using Modules.UI.OutputConfig;

using Versions = FrameWork.Versions;
using SwitcherRows = Components.UI.Switcher.Rows;
using SwitcherConstants = Components.UI.Switcher.Interfaces.Constants;

namespace Modules.UI
{
    public partial class OutputConfigPanel : UserControl, IOutputConfigPanel
    {
        #region Statics

        /// <summary>
        /// Empty or missing setting gives 0 case displays; any other text goes through Int32.Parse,
        /// so non-numeric text throws while the type is being initialised. A value above zero makes
        /// InitRows append a separator and that many case display rows.
        /// </summary>
        public static int NumberOfCaseDisplays = String.IsNullOrEmpty(Versions.CLR.Access.Setting("/output_panel/connections/num_case_displays")) ? 0 :
            Int32.Parse(Versions.CLR.Access.Setting("/output_panel/connections/num_case_displays"));
        
        /// <summary>
        /// Snapshot of the shared constant. InitRows compares row positions against it to decide
        /// which rows get a connection type and which follow HDMI numbering.
        /// </summary>
        public static int NumStandardOutputs = Constants.NumStandardOutputs;
        /// <summary>
        /// Number of network outputs at the end of the output list that are treated as HDMI.
        /// InitRows gives them hdmiIdx 0, 1, and so on.
        /// </summary>
        public static int NumberOfHdmiOutputs = Constants.NumStandardHdmiOutputs;
        
        /// <summary>
        /// Adds one encoder when the setting equals "true" in any case. A missing setting compares
        /// unequal, so it counts as 0.
        /// </summary>
        public static int ExtraConfigurableEncoders = String.Equals(Versions.CLR.Access.Setting("/streaming/add_an_extra_configurable_encoder"), "true", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
        /// <summary>
        /// Upper bound on streaming rows, taken from the encoder support check at type
        /// initialisation.
        /// </summary>
        public static int MaxNumberOfStreamings = FrameWork.CheckNVENC.CLR.NVenc.CheckNVencSupport();
        /// <summary>
        /// The configured encoder count plus the optional extra, clamped to the supported maximum.
        /// Example: setting "2", extra "true" and a maximum of 2 give Math.Min(2, 3) = 2 streaming
        /// rows. InitRows takes each streaming row's title from StreamingAudioNames at the same
        /// index.
        /// </summary>
        public static int NumberOfStreamings = Math.Min(MaxNumberOfStreamings, ExtraConfigurableEncoders +
            (String.IsNullOrEmpty(Versions.CLR.Access.Setting("/streaming/num_configurable_encoders")) ? 0 :
            Int32.Parse(Versions.CLR.Access.Setting("/streaming/num_configurable_encoders"))));


        /// <summary>
        /// True only when the setting text is "true", ignoring case. SDIOnly reads this field, so
        /// it has to stay above it, because static initialisers run in textual order.
        /// </summary>
        public static bool HDMIOnly = Versions.CLR.Access.Setting("/hardware/hdmi_only").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// A setting that is absent (null) counts as supported. Otherwise it must read "true" in
        /// any case.
        /// </summary>
        public static bool SupportsInterlacedSD = (Versions.CLR.Access.Setting("/hardware/supports_interlaced_sd") == null) || Versions.CLR.Access.Setting("/hardware/supports_interlaced_sd").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Same rule as SupportsInterlacedSD: absent means supported, otherwise only "true" counts.
        /// </summary>
        public static bool SupportsInterlaced = (Versions.CLR.Access.Setting("/hardware/supports_interlaced") == null) || Versions.CLR.Access.Setting("/hardware/supports_interlaced").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// SDI only unless component/YC support is exactly "true" (case-sensitive here) and the
        /// hardware is not HDMI only. The constructor widens MainGrid when this is false.
        /// </summary>
        public static bool SDIOnly = !Versions.CLR.Access.Setting("/hardware/supports_component_yc").Equals("true") || HDMIOnly;

        /// <summary>
        /// Read once at type initialisation. HLC products skip the HDMI/component check in
        /// ConfigureHardwareOutput and always send "component".
        /// </summary>
        public static readonly bool IsHLC = (Versions.CLR.Access.ProductType() == Versions.Base.CLR.ProductType.HLC);
        internal const String _SESSION_ = "Session";
        public static int NumberOfNetworkOutputs = Constants.NumberOfNetworkOutputs;
        /// <summary>
        /// Case-sensitive "true" comparison. EnableLCCReturnOptions needs it as one of its three
        /// conditions.
        /// </summary>
        public static readonly bool EnabledAppDesktop = Versions.CLR.Access.Setting("/features/desktop_app_as_workspace").Equals("true");
        public static bool IsVMC1 = (Versions.CLR.Access.ProductType() == Versions.Base.CLR.ProductType.VariableMonitorControl);
        public static bool IsTC410Plus = (Versions.CLR.Access.ProductType() == Versions.Base.CLR.ProductType.TC410Plus);

        /// <summary>
        /// Exposes the static SDIOnly flag to XAML bindings. Its default value is captured when
        /// this static initialiser runs, after SDIOnly has been computed above.
        /// </summary>
        public static DependencyProperty SDIOnlyDPProperty = DependencyProperty.Register("SDIOnlyDP", typeof(bool), typeof(OutputConfigPanel),
            new PropertyMetadata(SDIOnly));
        public bool SDIOnlyDP
        {
            get { return (bool)GetValue(SDIOnlyDPProperty); }
            set { SetValue(SDIOnlyDPProperty, value); }
        }

        /// <summary>
        /// OutputHardwareExists is a property, not a field, so it is evaluated here regardless of
        /// declaration order. Genlock needs both the setting and enabled output hardware.
        /// </summary>
        public static bool SupportsGenlock = Versions.CLR.Access.Setting("/output_hw/genlock").Equals("true") && OutputHardwareExists;
        /// <summary>
        /// Failsafe support needs the fail_safe setting to be exactly "true" and output hardware to
        /// be present.
        /// </summary>
        public static bool SupportsFailsafe = Versions.CLR.Access.Setting("/output_hw/fail_safe").Equals("true") && OutputHardwareExists;
        /// <summary>
        /// When false, ConfigVideoOutput omits the rotation attribute entirely, whatever the row's
        /// rotation.
        /// </summary>
        public static bool SupportsRotation = Versions.CLR.Access.Setting("/features/advanced_aspect_configuration").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Bindable copy of SupportsRotation, with its default taken at type initialisation.
        /// </summary>
        public static readonly DependencyProperty SupportsRotationDPProperty = DependencyProperty.Register("SupportsRotationDP", typeof(bool),
            typeof(OutputConfigPanel), new PropertyMetadata(SupportsRotation));
        public bool SupportsRotationDP
        {
            get { return (bool)GetValue(SupportsRotationDPProperty); }
            set { SetValue(SupportsRotationDPProperty, value); }
        }

        /// <summary>
        /// Default is the value OutputHardwareExists returns at type initialisation; later changes
        /// to the setting are not reflected here.
        /// </summary>
        public static DependencyProperty OutputHardwareExistsDPProperty = DependencyProperty.Register("OutputHardwareExistsDP", typeof(bool), typeof(OutputConfigPanel),
            new PropertyMetadata(OutputHardwareExists));
        public bool OutputHardwareExistsDP
        {
            get { return (bool)GetValue(OutputHardwareExistsDPProperty); }
            set { SetValue(OutputHardwareExistsDPProperty, value); }
        }

        /// <summary>
        /// Bindable copy of SupportsFailsafe for the XAML.
        /// </summary>
        public static DependencyProperty SupportsFailsafeDPProperty = DependencyProperty.Register("SupportsFailsafeDP", typeof(bool),
            typeof(OutputConfigPanel), new PropertyMetadata(SupportsFailsafe));

        public bool SupportsFailsafeDP
        {
            get { return (bool)GetValue(SupportsFailsafeDPProperty); }
            set { SetValue(SupportsFailsafeDPProperty, value); }
        }

        /// <summary>
        /// Bindable copy of SupportsGenlock for the XAML.
        /// </summary>
        public static DependencyProperty SupportsGenlockDPProperty = DependencyProperty.Register("SupportsGenlockDP", typeof(bool),
            typeof(OutputConfigPanel), new PropertyMetadata(SupportsGenlock));

        public bool SupportsGenlockDP
        {
            get { return (bool)GetValue(SupportsGenlockDPProperty); }
            set { SetValue(SupportsGenlockDPProperty, value); }
        }

        /// <summary>
        /// Gates the alpha attribute in ConfigVideoOutput and the include_alpha branch of
        /// OutputSettingsHandler.
        /// </summary>
        public static bool SupportsOutputAlpha = Versions.CLR.Access.Setting("/features/supports_output_alpha").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Re-reads the setting on every access. Missing or empty text means hardware exists.
        /// Otherwise bool.TryParse decides, and because TryParse writes false on failure, text such
        /// as "yes" gives false.
        /// </summary>
        public static bool OutputHardwareExists
        {
            get
            {
                var settings = Versions.CLR.Access.Setting("/output_hw/is_enabled");
                if (string.IsNullOrEmpty(settings)) return true;
                var outHardwareExists = true;
                bool.TryParse(settings, out outHardwareExists);
                return outHardwareExists;
            }
        }

        /// <summary>
        /// When false, ConfigureOutput disables the other three outputs of a group of four whenever
        /// the group's first output runs at a UHD format.
        /// </summary>
        public static bool AllowAll4KOutputs = Versions.CLR.Access.Setting("/features/allow_all_4k_outputs").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Anything taller than 576 lines counts as HD.
        /// </summary>
        public static bool IsSwitcherHD = SwitcherProperties.YRes > 576;
        /// <summary>
        /// Stream URL built from the local computer name at type initialisation.
        /// </summary>
        public static string NetworkAddress = string.Concat("http://", Framework.UI.NetworkUtilities.GetComputerName(), ":49480/TCXD.mpg");
        
        public static readonly string INPUT_MENU_HEADER = Strings.Inputs;
        public static readonly string MEDIA_MENU_HEADER = Strings.OutputConfigPanel_MediaPlayers;
        public static readonly string FRAME_BUFFER_MENU_HEADER = Strings.OutputConfigPanel_FrameBuffers;
        public static readonly string VIRTUAL_INPUT_MENU_HEADER = Strings.OutputConfigPanel_MixEffects;
        public static readonly string CUSTOM_IMAGE_MENU_HEADER = Strings.CustomImage;
        /// <summary>
        /// Shortcut names published as constants for other modules.
        /// </summary>
        public static readonly string AUXOUT_SELECT_SHORTCUT = "auxout_select";
        public static readonly string AUXOUT_SELECT_INPUT_NAME_SHORTCUT = "auxout_select_named_input";
        public static readonly string SOURCE_INDEX_ATTRIBUTE = "source_index";
        public static readonly string SESSION_TAG = "aux_output_config";
        /// <summary>
        /// Source string meaning the switcher's program output. ConfigureOutput marks a row as
        /// program when its source resolves to this string.
        /// </summary>
        public static readonly string PROGRAM_OUTPUT_STRING = "output";
        /// <summary>
        /// Destination for the hardware connection command and the failsafe command.
        /// </summary>
        public static readonly string OUTPUT_COMMAND_SERVER = "hd_output:command";
        /// <summary>
        /// Resource keys for streaming row titles, indexed by streaming index, so row i uses entry
        /// i.
        /// </summary>
        public static readonly string[] StreamingAudioNames = new string[] { "stream_main", "stream_aux", "stream_aux2" };

        /// <summary>
        /// SetRotationHandler stores a row's rotation as the position in this array, so inserting
        /// or reordering entries changes what a stored RotationIndex means. Value is the numeric
        /// key matched by integer shortcut values, and SwitcherValue is written to the rotation
        /// attribute. Only the crop entries pass supportsOverlap, so only they can gain the
        /// "_overscan" suffix. The remaining flags are carried as data on each entry.
        /// </summary>
        public static RotationType[] Rotations = new RotationType[]
        {
            new RotationType(Strings.None, 0f, "rotation_0"),
            new RotationType(Strings.NinetyDegrees, 90, "rotation_90"),
            new RotationType(Strings.OneHundredandEightyDegrees, 180, "rotation_180"),
            new RotationType(Strings.TwoHundredandSeventyDegrees, 270, "rotation_270") {MenuBreak = true},
            new RotationType(Strings.FlipHorizontal, -180, "flip_horizontal"),
            new RotationType(Strings.FlipVertical, -90, "flip_vertical"){MenuBreak = true},
            new RotationType(Strings.LeftHalf, 1000000, "crop_left_half", true, "Left Half") {StartCat = Strings.Section, KeepSessionAspect = true},
            new RotationType(Strings.RightHalf, 1000001, "crop_right_half", true, "Right Half") {KeepSessionAspect = true},
            new RotationType(Strings.TopHalf, 1000002, "crop_top_half", true, "Top Half") {KeepSessionAspect = true},
            new RotationType(Strings.BottomHalf, 1000003, "crop_bottom_half", true, "Bottom Half") {MenuBreak = true, KeepSessionAspect = true},
            new RotationType(Strings.TopLeft, 1000004, "crop_top_left_quadrant", true, "Top Left") {KeepSessionAspect = true},
            new RotationType(Strings.TopRight, 1000005, "crop_top_right_quadrant", true, "Top Right") {KeepSessionAspect = true},
            new RotationType(Strings.BottomLeft, 1000006, "crop_bottom_left_quadrant", true, "Bottom Left") {KeepSessionAspect = true},
            new RotationType(Strings.BottomRight, 1000007, "crop_bottom_right_quadrant", true, "Bottom Right") { EndCat = true, AppendOverlapMenu = true, KeepSessionAspect = true }
        };
        
        #endregion

        #region Events

        /// <summary>
        /// Raised by CloseClicked.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised at the end of each ConfigureOutput that passes its guards, even when the element
        /// was unchanged and nothing was sent.
        /// </summary>
        public event EventHandler<OutputSourceChangedEventArgs> OutputSourceChanged;
        /// <summary>
        /// Raised after every UpdateVideoSource that gets past its early returns, including the
        /// return-options path.
        /// </summary>
        public event EventHandler<OutputVideoSourceChanged> OutputVideoSourceChanged;
        /// <summary>
        /// Raised once per output index that UpdateAudioSource touched, with that index in the
        /// arguments.
        /// </summary>
        public event EventHandler<OutputAudioSourceEventArgs> OutputAudioSourceChanged;
        /// <summary>
        /// Raised at the end of InitRows, once every row has been pushed and wired.
        /// </summary>
        public event EventHandler RowsCreated;

        #endregion

        #region Fields and Properties
        /// <summary>
        /// Single list shared by reference with every row. Item tags and _followSourceIndices hold
        /// positions in it, so CreateSourcesList must rebuild it in the same order.
        /// </summary>
        private readonly ObservableCollection<Source> m_sourceList = new ObservableCollection<Source>();
        /// <summary>
        /// Shared by reference with every row as AudioInputNames, so SetAudioInputName updates
        /// every row's audio labels at once.
        /// </summary>
        private ObservableCollection<String> m_AudioInputNames = new ObservableCollection<String>();

        /// <summary>
        /// Deferred LINQ query built in InitRows and re-enumerated on each use. It stays null until
        /// InitRows runs, and GetFormat iterates it.
        /// </summary>
        private IEnumerable<ConnectionFormat> _formats;
        /// <summary>
        /// Distinct signal types in first-seen order, computed in InitRows and handed to each row.
        /// </summary>
        private IEnumerable<string> _signalTypes;
        /// <summary>
        /// For each network output, the position in m_sourceList of its follow source. Outputs that
        /// are not independent keep the default 0.
        /// </summary>
        private int[] _followSourceIndices;

        private DispatcherTimer _vutimer;

        private IConfiguresAudioOutputs _audioOutputMgr = null;

        /// <summary>
        /// Set only when the switcher reports ready. Until then ConfigureOutput returns without
        /// sending anything.
        /// </summary>
        private bool _switcherLoaded;
        /// <summary>
        /// Static, so one batch is shared by every panel instance. Null means no batch is open.
        /// Keys are output numbers, and a later element for the same output replaces the earlier
        /// one.
        /// </summary>
        private static Dictionary<int, XElement> _batchConfigRows;

        private IsoMonitorLayout _caseDisplayIso = null;
        /// <summary>
        /// Assigning pushes the layout to every case display row and immediately re-sends each
        /// one's source through UpdateVideoSource.
        /// </summary>
        public IsoMonitorLayout CaseDisplayIso
        {
            get { return _caseDisplayIso; }
            set
            {
                _caseDisplayIso = value;
                if (Rows != null)
                    foreach (var row in Rows.Where(x => x.CaseDisplayIndex.HasValue).ToArray())
                    {
                        row.CaseDisplayIso = value;
                        UpdateVideoSource(row);
                    }
            }
        }

        /// <summary>
        /// Guards lazy creation of the shared Record, which both the UI thread and the task started
        /// in InitRows reach through GetSwitcherRecord.
        /// </summary>
        private static object _switcherRecordLock = new object();
        private static Record _switcherRecord;
        /// <summary>
        /// Creates the Record on first call under the lock. Every later call, on any thread, gets
        /// the same instance.
        /// </summary>
        private static Record GetSwitcherRecord()
        {
            lock (_switcherRecordLock)
                if (_switcherRecord == null) _switcherRecord = new Record();
            return _switcherRecord;
        }

        /// <summary>
        /// Used by UpdateVideoSource to map a source onto a monitor for each row that has an
        /// OutputIndex. When null, that routing step is skipped.
        /// </summary>
        public TeeManager TeeManager { get; set; }
        /// <summary>
        /// Used only for the return-options row, which routes its video through this manager
        /// instead of the normal path.
        /// </summary>
        public TeeManager LCCTeeManager { get; set; }
        /// <summary>
        /// Looks up the row by OutputIndex. When no row matches, GetVideoSource receives null and
        /// returns null.
        /// </summary>
        public Source GetOutputSource(int index)
        {
            var row = Rows.FirstOrDefault(x => x.OutputIndex == index);
            return GetVideoSource(row);
        }

        /// <summary>
        /// Defaults to "Program" until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty PanelDisplayNameProperty = DependencyProperty.Register(
           "PanelDisplayName", typeof(String), typeof(OutputConfigPanel), new UIPropertyMetadata("Program"));

        public String PanelDisplayName
        {
            get { return (String)GetValue(PanelDisplayNameProperty); }
            set { SetValue(PanelDisplayNameProperty, value); }
        }

        ///Used to update the Audio Dropdown DisplayNames
        public void SetAudioInputName(int index, String newName)
        {
            while (!(m_AudioInputNames.Count > index)) m_AudioInputNames.Add("Audio " + (m_AudioInputNames.Count + 1));
            // The loop above pads the list with "Audio N" placeholders so that index exists.
            // Example: with one name and index 3, it adds "Audio 2", "Audio 3" and "Audio 4", and
            // this line then replaces the last one.
            m_AudioInputNames[index] = newName;
        }

        /// <summary>
        /// Assignment is what builds the panel. Null is ignored, and every non-null value runs
        /// InitRows again. InitRows reads NetoutOutputClones, so set that first.
        /// </summary>
        public IConfiguresAudioOutputs AudioOutputMgr
        {
            get { return _audioOutputMgr; }
            set
            {
                if (value == null) return;
                _audioOutputMgr = value;
                InitRows();
            }
        }

        /// <summary>
        /// InitRows reads its count and its Ids for row titles, and
        /// ValidateTextWithNetworkOutputIds checks edited names against the Ids. Assign it before
        /// AudioOutputMgr.
        /// </summary>
        public List<Framework.UI.Video.Network.Output.Output> NetoutOutputClones { get; set; }

        /// <summary>
        /// Explicit interface member that exposes the same list as a non-generic IList.
        /// </summary>
        IList IOutputConfigPanel.NetoutOutputClones => NetoutOutputClones;

        /// <summary>
        /// Changes run UpdateShowGenlockDesyncWarning, so the warning tracks the frame-lock state.
        /// </summary>
        public static readonly DependencyProperty IsGenlockFrameLockedProperty =
            DependencyProperty.Register("IsGenlockFrameLocked", typeof(bool), typeof(OutputConfigPanel),
                                        new PropertyMetadata(false, UpdateShowGenlockDesyncWarning));

        public bool IsGenlockFrameLocked
        {
            get { return (bool)GetValue(IsGenlockFrameLockedProperty); }
            set { SetValue(IsGenlockFrameLockedProperty, value); }
        }

        /// <summary>
        /// Derived value, written only by UpdateShowGenlockDesyncWarning; setting it from outside
        /// is overwritten on the next recalculation.
        /// </summary>
        public static readonly DependencyProperty ShowGenlockDesyncWarningProperty =
            DependencyProperty.Register("ShowGenlockDesyncWarning", typeof(bool), typeof(OutputConfigPanel),
                                        new PropertyMetadata(false));

        public bool ShowGenlockDesyncWarning
        {
            get { return (bool)GetValue(ShowGenlockDesyncWarningProperty); }
            set { SetValue(ShowGenlockDesyncWarningProperty, value); }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison. A missing setting compares as less than "true", so
        /// it gives false.
        /// </summary>
        public bool Feature_HasPTZ
        {
            get
            {
                return string.Compare(
                    Versions.CLR.Access.Setting("/features/ptz"),
                    "true") == 0;
            }
        }

        #region Events

        /// <summary>
        /// ChangeType is a flag set, so one change can trigger several branches, handled in a fixed
        /// order: video, hardware connection, audio, rotation. Serialize always runs afterwards and
        /// saves every row, even when no branch matched.
        /// </summary>
        private void RowChanged(object sender, OutputConfigRow.ChangeEventArgs e)
        {
            var row = sender as OutputConfigRow;
            // A signal type change also re-runs the video path, because ConfigureOutput derives
            // the output resolution from the signal type.
            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.VideoSource) == OutputConfigRow.OutputConfigChangeType.VideoSource
                || (e.ChangeType & OutputConfigRow.OutputConfigChangeType.SignalType) == OutputConfigRow.OutputConfigChangeType.SignalType)
                UpdateVideoSource(row);

            // Connection type only affects the hardware command, so this does not resend the
            // switcher output element.
            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.ConnectionType) == OutputConfigRow.OutputConfigChangeType.ConnectionType)
                ConfigureHardwareOutput(row);

            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.AudioSource) == OutputConfigRow.OutputConfigChangeType.AudioSource)
                UpdateAudioSource(row);

            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.Rotation) == OutputConfigRow.OutputConfigChangeType.Rotation)
                UpdateRotation(row);

            Serialize();
        }

        

        /// <summary>
        /// Re-reads the setting on each access; the value must equal "true" in any case.
        /// </summary>
        public bool ShowSyncSettings
        {
            get
            {
                return Versions.CLR.Access.Setting(
                    "/features/show_sync_settings").Equals(
                    "true",
                    StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion

        #endregion

        #region Constructor


        /// <summary>
        /// Wires the panel but does not create rows; rows appear only when AudioOutputMgr is
        /// assigned. Output elements reach the switcher only after SwitcherModuleReady has set
        /// _switcherLoaded.
        /// </summary>
        public OutputConfigPanel()
        {
            {
                this.InitializeComponent();

                // In the designer the whole constructor stops here, so no shortcuts, timers or
                // switcher events are attached, and the 717 width change below is also skipped.
                if (DesignerProperties.GetIsInDesignMode(this)) return;

                // Each shortcut handler only sets row properties, so its effects flow through the
                // normal RowChanged path.
                var shortcuts = Shortcuts.GetShortcuts();
                shortcuts.AttachToShortcut("set_output_config_video_source", SetVideoSourceShortcutHandler);
                shortcuts.AttachToShortcut("set_output_config_audio_source", SetAudioSourceShortcutHandler);
                shortcuts.AttachToShortcut("set_output_config_signal_type", SetSignalTypeShortcutHandler);
                shortcuts.AttachToShortcut("set_output_config_analog_connection", SetAnalogConnectionShortcutHandler);
                shortcuts.AttachToShortcut("set_output_config_rotation", SetRotationHandler);
                shortcuts.AttachToShortcut("main_output2_select_named_input", Output2Handler);
                shortcuts.AttachToShortcut("set_output_config_settings", OutputSettingsHandler);
                // One shortcut per network output, named mix1_output_source, mix2_output_source,
                // and so on. SetMixerVideoSourceShortcutHandler parses the number back out of the
                // name.
                for (int i = 0; i < NumberOfNetworkOutputs; i++)
                    shortcuts.AttachToShortcut(string.Format("mix{0}_output_source", i + 1), SetMixerVideoSourceShortcutHandler);

                this.Loaded += OutputConfigPanel_Loaded;
                // TC410Plus products show a different information message.
                if (IsTC410Plus) OutputConfigInfo.Text = LocalizedString.GetStringResource("InfoMsg29");

                // Without audio support the audio header is hidden and the grid narrowed. The
                // width set further down still overrides this when the panel is not SDI only.
                if (!Constants.SupportsAudio)
                {
                    Audio_Textblock.Visibility = Visibility.Collapsed;
                    this.MainGrid.Width = 496;
                }

                // A change to any color source re-sends the video source of each row that uses it,
                // through colorSource_SourceChanged.
                foreach (var colorSource in ColorGroupInputs.Instance.ColorSources)
                    colorSource.SourceChanged += colorSource_SourceChanged;
                // VU meters are only needed for streaming or return rows. During construction
                // PassedLCCVersionCheck still holds its false default, so here only
                // NumberOfStreamings can start the timer. 50 ms gives 20 updates per second.
                if (NumberOfStreamings > 0 || EnableLCCReturnOptions)
                {
                    _vutimer = new DispatcherTimer();
                    _vutimer.Interval = TimeSpan.FromMilliseconds(50);
                    _vutimer.Tick += Vutimer_Tick;
                    _vutimer.Start();
                }

                // Hands this panel to the record service whenever that service becomes available.
                Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IRecordService>(
                    (service) => { service.OutputConfigPanel = this; }
                    );

                // Clearing OutputXelement defeats ConfigVideoOutput's duplicate check, so every
                // output element is rebuilt and re-sent. The batch sends them as one
                // switcher_update.
                EventHandler refreshOutputs = (a, b) =>
                    {
                        BeginConfigOutputBatch();
                        if (Rows != null)
                            foreach (var row in Rows.Where(x => x.OutputIndex.HasValue))
                            {
                                row.OutputXelement = null;
                                ConfigureOutput(row);
                            }
                        EndConfigOutputBatch();
                    };
                // The flag is set before the refresh because ConfigureOutput does nothing while
                // _switcherLoaded is false.
                Switcher.SwitcherModuleReady += (s, args) =>
                   {
                       _switcherLoaded = true;
                       refreshOutputs(s, args);
                   };
                // A module refresh re-sends every output in the same way, without touching the
                // loaded flag.
                Switcher.ModuleRefresh += refreshOutputs;
            }
            // A panel that is not SDI only gets the wider grid; this runs after the audio check,
            // so it wins over the 496 width.
            if (!SDIOnly)
                MainGrid.Width = 717;
        }

        /// <summary>
        /// Runs only for streaming and return-options rows. A row without an audio source reads the
        /// "master" meter, and sources missing from VuLookup are skipped. The louder of the two
        /// channel values in dB becomes the row's level ratio.
        /// </summary>
        private void Vutimer_Tick(object sender, EventArgs e)
        {
            if (AudioMixer != null && Rows != null)
                foreach (var row in Rows.Where(x => x.StreamingIndex.HasValue || x.IsReturnOptions))
                {
                    var audioSource = row.AudioSource;
                    if (String.IsNullOrEmpty(audioSource))
                        audioSource = "master";
                    if (!AudioMixer.VuLookup.ContainsKey(audioSource))
                        continue;
                    row.VULevel = Components.UI.VideoControls.AudioUtilities.DBToRatio(Math.Max(AudioMixer.VuLookup[audioSource].Item1,
                                                                                  AudioMixer.VuLookup[audioSource].Item2));
                }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Re-sends every row that drives a physical output inside one batch. ToArray snapshots the
        /// rows before the updates run.
        /// </summary>
        internal void UpdatePhysicalOutputs()
        {
            if (Rows == null) return;
            BeginConfigOutputBatch();
            foreach (var row in Rows.Where(x => x.PhysicalOutputIndex.HasValue).ToArray())
                UpdateVideoSource(row);
            EndConfigOutputBatch();
        }

        /// <summary>
        /// Null gives "". A clean bus gives "clean", another bus gives its InternalName, a column
        /// gives its Id, and anything else gives "". The result is lower-cased, so a column Id
        /// "Input1" becomes "input1".
        /// </summary>
        public static String GetSourceName(Source source)
        {
            return (source == null ? String.Empty : source.Bus != null ? (source.Clean ? "clean" : source.Bus.InternalName) :
                    source.Column != null ? source.Column.Id : String.Empty).ToLower();
        }

        /// <summary>
        /// Central push for one row's video. It routes the source to the monitor managers and case
        /// displays, configures the switcher output, hardware and stream, then recomputes which
        /// outputs show preview and program.
        /// </summary>
        private void UpdateVideoSource(OutputConfigRow row)
        {
            // The return-options row only maps its source index through the LCC manager and raises
            // the event; none of the output configuration below applies to it.
            if (row != null && row.IsReturnOptions && LCCTeeManager != null)
            {
                LCCTeeManager.SetAndSendMapping("video", row.VideoSourceIndex, 0);
                OutputVideoSourceChanged?.Invoke(this, new OutputVideoSourceChanged());
                return;
            }

            if (row == null || row.VideoSource == null)
                return;
            int? followOutput;
            // Resolves through follow sources, so a row following another output gets that
            // output's current source. followOutput reports which output was followed.
            var videoSource = GetVideoSource(row, true, out followOutput);
            if (videoSource == null) return;

            // Monitor routing applies only to rows with an OutputIndex. The source defaults to
            // monitor 0, becomes the followed output's monitor when following, or becomes the
            // column's tee source for a column.
            if (TeeManager != null)
            {
                List<TeeSource> targets = new List<TeeSource>();
                if (row.OutputIndex != null) targets.Add(new TeeSource(TeeSourceType.Monitor, row.OutputIndex.Value));
                if (targets.Count > 0)
                {
                    TeeSource src = new TeeSource(TeeSourceType.Monitor, 0);
                    if (followOutput != null) src = new TeeSource(TeeSourceType.Monitor, followOutput.Value);
                    else if (videoSource.Column != null) src = ColumnList.GetTeeSourceBySwitcherNumber(videoSource.Column.ColumnIndex);
                    foreach (TeeSource target in targets) TeeManager.SetAndSendMapping("video", src, target);
                }
            }

            // A following case display is pointed at the switcher output by name. Example:
            // followOutput 2 gives "output3", using the clean flag of the row whose
            // NetworkOutputIndex is 2.
            if (row.CaseDisplayIndex != null && CaseDisplayIso != null)
            {
                if (followOutput != null)
                {
                    var row2 = Rows.FirstOrDefault(r => r.NetworkOutputIndex == followOutput);
                    CaseDisplayIso.SetSource(new Source((Bus)null, @"output" + (followOutput + 1), row2 != null && row2.MEClean));
                }
                else CaseDisplayIso.SetSource(videoSource);
            }

            // Both flags are cleared first because ConfigureOutput sets them again only when the
            // source resolves to preview or program. Without this, a row that stopped showing
            // program would keep the flag.
            row.IsPreview = false;
            row.IsProgram = false;

            // After this output is configured, the first case display row is refreshed when it
            // follows this output, so it shows the new source.
            if (row.OutputIndex != null)//Configure Switcher with Xml
            {
                ConfigureOutput(row);
                // currently referred row
                var referedRow = Rows.FirstOrDefault(r => r.CaseDisplayIndex != null && r.CaseDisplayIso != null);
                if (referedRow != null)
                {
                    int? followOutput2;
                    GetVideoSource(referedRow, false, out followOutput2);
                    if (followOutput2 == row.OutputIndex)
                        UpdateVideoSource(referedRow);
                }
            }
            // The hardware and stream methods each return early when the row has no matching
            // index.
            if (row.PhysicalOutputIndex != null) ConfigureHardwareOutput(row);
            if (row.StreamingIndex != null) ConfigureStreamOutput(row);
            // Scans UIRows in order and takes the first flagged output for each property. Either
            // becomes null when no output is flagged.
            var preview = UIRows.FirstOrDefault(x => x.OutputIndex != null && x.IsPreview);
            PreviewOutputIndex = preview != null ? (int?)preview.OutputIndex : null;
            var program = UIRows.FirstOrDefault(x => x.OutputIndex != null && x.IsProgram);
            ProgramOutputIndex = program != null ? (int?)program.OutputIndex : null;

            if (OutputVideoSourceChanged != null)
                OutputVideoSourceChanged(this, new OutputVideoSourceChanged());
        }

        /// <summary>
        /// Sends the connection type for a physical output to the output hardware. Rows still
        /// loading, or without a physical index, are skipped.
        /// </summary>
        private void ConfigureHardwareOutput(OutputConfigRow row)
        {
            if (row == null || row.IsLoading || row.PhysicalOutputIndex == null) return; // nothing to configure

            // Except on HLC, the command is only sent when the hardware supports component/YC and
            // is not HDMI only. These settings are re-read here rather than taken from SDIOnly.
            if (!IsHLC && (Versions.CLR.Access.Setting("/hardware/hdmi_only").Equals("true", StringComparison.OrdinalIgnoreCase) ||
                !Versions.CLR.Access.Setting("/hardware/supports_component_yc").Equals("true", StringComparison.OrdinalIgnoreCase)))
                return;

            XElement el = new XElement("outputs_video");
            // Example: a non-HLC row with PhysicalOutputIndex 1 that is not component produces
            // outputs_video/video with number "1", autodetect "true" and connection_type "yc".
            var connText = IsHLC || row.ConnectionTypeIsComponent ? "component" : "yc";
            el.Add(
                new XElement(
                    "video", new XAttribute("number", row.PhysicalOutputIndex.Value.ToString()),
                    new XAttribute("autodetect", "true"),
                    new XAttribute("connection_type", connText)));

            // The Xml command is disposed straight after sending.
            using (var cmd = new Xml(el.ToString()))
            {
                cmd.Send(OUTPUT_COMMAND_SERVER);
            }
        }

        /// <summary>
        /// Copies video and audio indices into an existing record slot. It does nothing while
        /// loading, or when the record has no slot at the streaming index yet; unlike
        /// UpdateAudioSource it never adds slots.
        /// </summary>
        private void ConfigureStreamOutput(OutputConfigRow row)
        {
            if (row == null || row.IsLoading || row.StreamingIndex == null) return;
            var recorder = GetSwitcherRecord();
            if (recorder == null || !(recorder.Outputs.Count > row.StreamingIndex.Value)) return;
            recorder.Outputs[row.StreamingIndex.Value].VideoOutputIndex = row.VideoSourceIndex;
            recorder.Outputs[row.StreamingIndex.Value].AudioOutputIndex = row.AudioSourceIndex;
        }

        /// <summary>
        /// Saves the checkbox state to the session as "True" or "False", then sends failsafe mode 1
        /// when checked and 0 when unchecked.
        /// </summary>
        private void FailsafeEnabledChanged(object sender, EventArgs e)
        {
            SessionHandler.GetSessionHandler().SetAttribute(
                "failsafe_enabled",
                EnableFailsafe_Checkbox.IsChecked.Value.ToString(),
                false);

            string failSafeXml = "<failsafe mode=\"1\" />";
            if (EnableFailsafe_Checkbox.IsChecked.Value == false)
                failSafeXml = "<failsafe mode=\"0\" />";

            using (var xmlMsg = new Xml(failSafeXml))
            {
                xmlMsg.Send(OUTPUT_COMMAND_SERVER);
            }
        }

        /// <summary>
        /// Applies a row's audio choice to the record model, the network outputs and the return
        /// mix. It needs an audio manager and a row with audio, and each branch checks its own
        /// index.
        /// </summary>
        private void UpdateAudioSource(OutputConfigRow row)
        {
            if (row == null || AudioOutputMgr == null || !row.HasAudio) return;

            // Inside the change block the record grows until the streaming slot exists, the audio
            // index is written, and the whole body repeats until ChangedAndSync reports success.
            // The continue jumps to that same condition.
            if (row.StreamingIndex != null)
            {
                var recorder = GetSwitcherRecord();
                if (recorder == null) return;
                using (var cb = new Framework.UI.Video.RootViewModel.ChangeBlock(recorder)) do
                    {
                        while (!(recorder.Outputs.Count > row.StreamingIndex.Value)) recorder.AddDefaultItemToList("Outputs");
                        if (!(row.StreamingIndex.Value < recorder.Outputs.Count)) continue;
                        var record = recorder.Outputs[row.StreamingIndex.Value];
                        record.AudioOutputIndex = row.AudioSourceIndex;
                    } while (!recorder.ChangedAndSync(cb));
            }

            // When there are more standard outputs than network outputs, network output 0 feeds
            // every standard output. Example: 4 standard and 2 network outputs make row 0 set
            // output1 to output4, while row 1 sets only output2.
            if (row.NetworkOutputIndex != null)
            {
                foreach (var index in (NumStandardOutputs > NumberOfNetworkOutputs && row.NetworkOutputIndex.Value == 0) ?
                    Enumerable.Range(0, NumStandardOutputs).ToArray() : new[] { row.NetworkOutputIndex.Value })
                {
                    string name = "output" + (index + 1);
                    // The audio is set only when a source is chosen, but the change event is still
                    // raised for each index.
                    if (!String.IsNullOrEmpty(row.AudioSource))
                        AudioOutputMgr.SetAudioOutputs(
                            new OutputAudioConfig2(name, String.IsNullOrEmpty(row.AudioSource) ? "master" : row.AudioSource, true));

                    if (OutputAudioSourceChanged != null)
                        OutputAudioSourceChanged(this, new OutputAudioSourceEventArgs { OutputIndex = index });
                }
            }

            // The return row sets the desktop mix-minus output, passing its MixMinusEnabled flag.
            if (row.IsReturnOptions && !String.IsNullOrEmpty(row.AudioSource))
            {
                AudioOutputMgr.SetAudioOutputs(
                    new OutputAudioConfig2("desktop_app_mix_minus", String.IsNullOrEmpty(row.AudioSource) ? "master" : row.AudioSource,
                        row.MixMinusEnabled));
            }
        }

        /// <summary>
        /// Rotation is an attribute of the output element, so the whole element is rebuilt.
        /// ConfigVideoOutput skips sending when nothing else changed.
        /// </summary>
        private void UpdateRotation(OutputConfigRow row)
        {
            ConfigureOutput(row);
        }

        /// <summary>
        /// Defaults to bus program with no data, and keeps that default when no row matches. Buses
        /// are mapped by switcher name to preview, output and clean program; any other bus name
        /// keeps BusProgram. A column source reports Column with the column object.
        /// </summary>
        public void GetOutputVideoSource(int outputIndex, out GrabSourceTypeEnum sourceType, out object sourceData)
        {
            sourceType = GrabSourceTypeEnum.BusProgram;
            sourceData = null;

            var row = Rows.FirstOrDefault(x => x.OutputIndex == outputIndex);
            if (row == null)
                return;

            int? followOutput;
            var source = GetVideoSource(row, true, out followOutput);
            if (source.Bus != null)
            {
                if (source.Bus.SwitcherXmlName == "preview")
                    sourceType = GrabSourceTypeEnum.BusPreview;
                else if (source.Bus.SwitcherXmlName == PROGRAM_OUTPUT_STRING)
                    sourceType = GrabSourceTypeEnum.BusOutput;
                else if (source.Bus.SwitcherXmlName == "program_clean")
                    sourceType = GrabSourceTypeEnum.BusProgramClean;
            }
            else if (source.Column != null)
            {
                sourceType = GrabSourceTypeEnum.Column;
                sourceData = source.Column;
            }
        }

        /// <summary>
        /// Matches on NetworkOutputIndex, not OutputIndex. No match gives "", while a matched row
        /// may still return a null or empty AudioSource.
        /// </summary>
        public String GetOutputAudioSource(int outputIndex)
        {
            var row = Rows.FirstOrDefault(r => r.NetworkOutputIndex == outputIndex);
            if (row == null)
                return String.Empty;

            return row.AudioSource;
        }

        /// <summary>
        /// The parameter is typed object, so == compares references and only the same column
        /// instance matches.
        /// </summary>
        public int? GetOutputIndexByColumn(Object column)
        {
            var row = Rows.FirstOrDefault(r => r.OutputIndex != null && column == GetVideoSource(r).Column);
            return row == null ? default(int?) : row.OutputIndex;
        }

        /// <summary>
        /// Compares column Ids ignoring case. Rows without an output or without a column source are
        /// skipped, and a panel without rows gives null.
        /// </summary>
        public int? GetOutputIndexByColumnId(string colId)
        {
            if (Rows == null) return null;
            var row = Rows.FirstOrDefault(r =>
            {
                if (r.OutputIndex == null) return false;
                var column = GetVideoSource(r).Column;
                if (column == null) return false;
                return String.Compare(column.Id, colId, true) == 0;
            });
            return row == null ? default(int?) : row.OutputIndex;
        }

        /// <summary>
        /// Indexes Rows, which holds no separators. Negative, too large, or no rows gives null
        /// instead of an exception.
        /// </summary>
        public IOutputConfigRow this[int index]
        {
            get { return index < 0 || Rows == null || index >= Rows.Length ? null : Rows[index]; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Order is fixed: three pseudo-buses, each bus with a clean program entry after the
        /// program bus, the input-like columns, one follow source per independent output, then
        /// waveform, vectorscope and clock. Row tags and _followSourceIndices store positions, so
        /// the order must stay stable.
        /// </summary>
        private void CreateSourcesList()
        {
            m_sourceList.Clear();
            // These three entries are told apart by their internal names; ConfigureOutput maps
            // each to an IsoMonitorLayout bus string.
            m_sourceList.Add(new Source(new Bus("me_preview", "", SwitcherRows.me_preview, ""), "M/E Preview"));
            m_sourceList.Add(new Source(new Bus("me_program", "", SwitcherRows.me_preview, ""), "M/E Program"));
            m_sourceList.Add(new Source(new Bus("web_follow", "", SwitcherRows.me_preview, ""), "Web Follow"));
            var busList = BusList.GetBusList();
            var columnList = ColumnList.GetColumnList();
            for (var i = 0; i < busList.Count; ++i)
            {
                var bus = busList[i];
                var source = new Source(bus, bus.DisplayName);
                m_sourceList.Add(source);
                // The clean program entry is created with its clean flag set, so GetSourceName and
                // ConfigureOutput give it "clean".
                if (bus.Row == SwitcherRows.program)
                {
                    bus = new Bus("program_clean", Strings.OutputConfigPanel_ProgramClean, SwitcherRows.raw_key, "program_clean");
                    var source2 = new Source(bus, Strings.OutputConfigPanel_ProgramClean, true);
                    m_sourceList.Add(source2);
                }

            }
            foreach (var col in columnList)
            {
                // Only input, frame buffer, media player, image and luminance mask columns become
                // selectable sources.
                if (col.Type == SwitcherConstants.ColumnType.Input ||
                    col.Type == SwitcherConstants.ColumnType.FrameBuffer ||
                    col.Type == SwitcherConstants.ColumnType.MediaPlayer ||
                    col.Type == SwitcherConstants.ColumnType.Image ||
                    col.Type == SwitcherConstants.ColumnType.MaskLuminance)
                {
                    var source = new Source(col, col.CustomLongName);
                    m_sourceList.Add(source);
                }
            }
            // Only independent outputs get a follow source. Its position is recorded before it is
            // added, so the entry points at it.
            _followSourceIndices = new int[NumberOfNetworkOutputs];
            // Localized names cover the first four outputs. Later ones fall back to "Follow N", so
            // output index 5 gives "Follow 6".
            var defaultNames = new[] { Strings.OutputConfigPanel_Follow1, Strings.OutputConfigPanel_Follow2, Strings.OutputConfigPanel_Follow3, Strings.OutputConfigPanel_Follow4 };
            for (var i = 0; i < _followSourceIndices.Length; ++i)
            {
                if (Constants.IsOutputIndependent(i))
                {
                    _followSourceIndices[i] = m_sourceList.Count;
                    // GrowToIndex runs first so OutputList.Instance has an item at i for the
                    // binding path Item[i].
                    OutputList.Instance.GrowToIndex(i);
                    var source = new Source((Bus)null, defaultNames.Length > i ? defaultNames[i] : "Follow " + (1 + i));
                    source.OutputIndex = i;
                    // A one-way binding to that output's DisplayName keeps the follow entry's
                    // label in step when the output is renamed.
                    var displayNameBinding = new Binding
                    {
                        Path = new PropertyPath("Item[(0)].DisplayName", i),
                        Source = OutputList.Instance,
                        Mode = BindingMode.OneWay
                    };
                    BindingOperations.SetBinding(source, Source.DisplayNameProperty, displayNameBinding);
                    m_sourceList.Add(source);
                }
            }

            // Sources built from a plain name: the scopes and the clock.
            m_sourceList.Add(new Source("waveform"));
            m_sourceList.Add(new Source("vectorscope"));
            m_sourceList.Add(new Source("clock"));
        }

        /// <summary>
        /// Compares each row's color source by reference with the one that changed.
        /// </summary>
        void colorSource_SourceChanged(object sender, EventArgs e)
        {
            if (Rows == null) return;
            foreach (var row in Rows) if (row.VideoColorSource == sender) UpdateVideoSource(row);
        }

        /// <summary>
        /// Resolves through follow sources and discards the followed output index.
        /// </summary>
        public Source GetVideoSource(OutputConfigRow row)
        {
            int? followOutput;
            return GetVideoSource(row, true, out followOutput);
        }
        /// <summary>
        /// Resolution order: a color source maps to the column whose Id matches its
        /// AvailableNamedInput, ignoring case, and may give null. A follow source sets followOutput
        /// and, when referToFollowing is true, returns that output's row source one level deep.
        /// Otherwise the row's own source, or the program bus named "program" when nothing is
        /// selected.
        /// </summary>
        private Source GetVideoSource(OutputConfigRow row, bool referToFollowing, out int? followOutput)
        {
            followOutput = null;
            if (row == null) return null;

            if (row.VideoColorSource != null)
            {
                var colorSource = row.VideoColorSource;
                return m_sourceList.FirstOrDefault(x => x.Column != null && String.Compare(x.Column.Id, colorSource.AvailableNamedInput, true) == 0);
            }

            // Follow entries are ordered by output, so a source's position in this list is the
            // output index it follows.
            var followSources = row.FollowSourceIndices.Select(i => row.SourcesList[i]).ToList();

            if (followSources.Contains(row.VideoSource))
            {
                followOutput = followSources.IndexOf(row.VideoSource);
                // Example: choosing the second follow entry gives followOutput 1 and returns the
                // VideoSource of the second row that has an OutputIndex.
                if (referToFollowing) return Rows.Where(x => x.OutputIndex != null).ElementAt(followOutput.Value).VideoSource;
            }
            var src = row.VideoSource != null ? row.VideoSource :
                    m_sourceList.Where(source => source.Bus != null && source.Bus.Row == SwitcherRows.program && String.Equals(source.InternalName, "program", StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
            return src;
        }

        /// <summary>
        /// With a format, UHD means its friendly name starts with "2160". Without one, the
        /// switcher's own height of 2160 or more decides.
        /// </summary>
        private static bool IsUHD(ConnectionFormat? format)
        {
            return (format.HasValue && format.Value.m_Friendly_Name.StartsWith("2160")) ||
                (!format.HasValue && SwitcherProperties.YRes >= 2160);
        }

        #endregion

        #region SendXML Methods

        /// <summary>
        /// A boxed int used only as the lock object for the static batch state. Being static, it
        /// serialises every panel instance.
        /// </summary>
        private static object _batchConfigLock = 1;

        /// <summary>
        /// Returns false when this call opened the batch and true when one was already open. As in
        /// ConfigureOutput, only a caller that got false should end the batch, so a nested call
        /// does not flush early.
        /// </summary>
        private static bool BeginConfigOutputBatch()
        {
            lock (_batchConfigLock)
                if (_batchConfigRows == null)
                {
                    _batchConfigRows = new Dictionary<int, XElement>();
                    return false;
                }
                else
                    return true;
        }
        /// <summary>
        /// The elements are taken and the dictionary dropped under the lock, so later
        /// ConfigVideoOutput calls send directly again. The send happens outside the lock, and an
        /// empty batch sends nothing.
        /// </summary>
        private static void EndConfigOutputBatch()
        {
            XElement[] items = null;
            lock (_batchConfigLock)
                if (_batchConfigRows != null)
                {
                    if (_batchConfigRows.Count > 0) items = _batchConfigRows.Values.ToArray();
                    _batchConfigRows.Clear();
                    _batchConfigRows = null;
                }
            if (items == null) return;
            SendXML(items);
        }

        /// <summary>
        /// Turns a row's resolved source and format into one switcher output element. It does
        /// nothing without an output number, before the switcher is loaded, or for a disabled row.
        /// </summary>
        private void ConfigureOutput(OutputConfigRow row)
        {
            if (row == null || row.OutputIndex == null || !_switcherLoaded || row.IsDisabled) return;

            var videoSource = GetVideoSource(row);

            // Defaults to the program output when there is no source or when the source is of
            // another kind.
            var sourceString = PROGRAM_OUTPUT_STRING;// "output";
            if (videoSource != null && videoSource.Bus != null)
            {
                if (videoSource.Clean)
                    sourceString = "clean";
                else if (videoSource.Bus.Row == SwitcherRows.program) sourceString = PROGRAM_OUTPUT_STRING; // "output";
                else if (videoSource.InternalName == "me_preview")
                    sourceString = IsoMonitorLayout.MePreviewBusString;
                else if (videoSource.InternalName == "me_program")
                    sourceString = IsoMonitorLayout.MeFollowBusString;
                else if (videoSource.InternalName == "web_follow")
                    sourceString = IsoMonitorLayout.WebFollowBusString;
                else
                    sourceString = videoSource.Bus.SwitcherXmlName;
            }
            else if (videoSource != null && videoSource.Column != null)
            {
                sourceString = videoSource.Column.SwitcherModuleId;
                // A clean input source rewrites the module id by replacing every "v" with "vc", so
                // an id like "v3" becomes "vc3".
                if (videoSource.Column.Type == SwitcherConstants.ColumnType.Input && row.MEClean)
                    sourceString = sourceString.Replace("v", "vc");
            }
            // The "preview" bus has no module id of its own, so it is sent as the PREVIEW column's
            // module id and the row is marked as preview.
            if (sourceString == "preview")
            {
                row.IsPreview = true;
                sourceString = ColumnList.GetColumnList().GetColumnByName("PREVIEW").SwitcherModuleId;
            }
            if (sourceString == PROGRAM_OUTPUT_STRING) row.IsProgram = true;
            var format = GetFormat(row);
            // Output 3 also reports whether web follow is available, true only when it is showing
            // the web follow bus.
            if (row.OutputIndex == 3) Shortcuts.GetShortcuts().SetState("is_web_preview_available", string.Equals(sourceString, IsoMonitorLayout.WebFollowBusString, StringComparison.OrdinalIgnoreCase));

            // Without output hardware or a matching format, the output uses the switcher's own
            // resolution, aspect and interlace. isAlpha is null, so no type attribute is written.
            if (!OutputHardwareExists || !format.HasValue)
            {
                ConfigVideoOutput(
                    row.OutputIndex.Value, sourceString,
                    $"{SwitcherProperties.XRes}",
                    $"{SwitcherProperties.YRes}",
                    $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}",
                    SwitcherProperties.Interlaced,
                    null, true,
                    current_xelement: row.OutputXelement, set_xelement: elm => row.OutputXelement = elm,
                    rotation: row.Rotation, overlap: row.Overlap, include_alpha: row.IncludeAlpha);
            }
            else if (format.HasValue && !String.IsNullOrEmpty(row.SignalType))
            {
                // The signal type text is split on spaces, with an optional aspect in parentheses.
                // Example: "1080i (16:9)" gives signal type "1080i" and aspect "16:9". Without a
                // second part, the switcher's aspect ratio is used.
                var s = row.SignalType.Split(' ');
                var signalType = s[0];
                var aspectRatio = s.Length < 2 ? $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}" : s[1].Replace("(", "").Replace(")", "");

                ConnectionFormat? alternateFormat = null;
                // Any exception during the lookup leaves alternateFormat null, and the row's own
                // format is used below.
                try
                {
                    alternateFormat = _formats.Select(x => (ConnectionFormat?)x).FirstOrDefault(x => x.Value.m_signal_type == signalType && x.Value.m_aspectratio == aspectRatio);
                }
                catch
                {

                }

                if (!alternateFormat.HasValue)
                    alternateFormat = format;

                // When the signal type carried no aspect, the aspect of the chosen format replaces
                // the switcher default.
                if (alternateFormat.HasValue && (String.IsNullOrEmpty(aspectRatio) || s.Length < 2) &&
                    !String.IsNullOrEmpty(alternateFormat.Value.m_aspectratio))
                    aspectRatio = alternateFormat.Value.m_aspectratio;
                // All non-digits are stripped from the signal type, so "1080i" gives 1080. The
                // width ladder then gives 3840 from 2160 up, 1920 from 1080, 1280 from 720, and
                // 720 below that, so 576 gives 720.
                var yres = alternateFormat.HasValue ? Regex.Replace(alternateFormat.Value.m_signal_type, @"[^\d]", "") : null;
                var yresInt = alternateFormat.HasValue ? Convert.ToInt32(yres) : SwitcherProperties.YRes;
                var xres = 720;
                if (yresInt >= 2160)
                    xres = 3840;
                else if (yresInt >= 1080)
                    xres = 1920;
                else if (yresInt >= 720)
                    xres = 1280;

                // Interlace comes from the row's format, not the alternate one. isAlpha false
                // writes type "premultiplied".
                ConfigVideoOutput(
                    row.OutputIndex.Value, sourceString,
                    xres.ToString(), yresInt.ToString(), aspectRatio,
                    format.HasValue && format.Value.m_isInterlaced,
                    isAlpha: false, rendered: true,
                    current_xelement: row.OutputXelement, set_xelement: elm => row.OutputXelement = elm,
                    rotation: row.Rotation, overlap: row.Overlap, include_alpha: row.IncludeAlpha
                );
            }

            if (OutputSourceChanged != null)
                OutputSourceChanged(this, new OutputSourceChangedEventArgs(row));
            // Output 1 publishes its source name under the same shortcut name that Output2Handler
            // listens on.
            if (row.OutputIndex == 1) Shortcuts.GetShortcuts().SetState("main_output2_select_named_input", GetSourceName(videoSource));

            // Unless all 4K outputs are allowed, the first output of each group of four (0, 4, 8
            // and so on) controls the other three. A UHD format disables them; otherwise they are
            // re-enabled.
            var isUHD = IsUHD(format);
            if (row.OutputIndex % 4 == 0 && !AllowAll4KOutputs)
            {
                // Skip uses the output number as a position, so it relies on the ordered rows
                // having OutputIndex equal to position. Example: output 4 takes the rows for
                // outputs 4 to 7.
                var hideRows = Rows.Where(x => x.OutputIndex != null).OrderBy(x => x.OutputIndex.Value).Skip(row.OutputIndex.Value).Take(4)
                    .ToArray();
                var or = BeginConfigOutputBatch();
                // Only rows whose disabled state actually changes are touched. A disabled row gets
                // a source="disabled" element in the batch, and a re-enabled row is configured
                // again. The batch is ended here only if this call opened it.
                foreach (var hideRow in hideRows.Where(r => r.OutputIndex % 4 > 0 && isUHD != r.IsDisabled).ToArray())
                {
                    hideRow.IsDisabled = isUHD;
                    hideRow.OutputXelement = null;
                    if (isUHD)
                    {
                        lock (_batchConfigLock)
                            _batchConfigRows.Add(hideRow.OutputIndex.Value, new XElement(
                                "output",
                                    new XAttribute("output_number", hideRow.OutputIndex.Value),
                                    new XAttribute("source", "disabled")));
                    }
                    else ConfigureOutput(hideRow);
                }
                if (!or) EndConfigOutputBatch();
                // The follow source of every output in the group is enabled or disabled to match
                // that output.
                foreach (var drow in hideRows)
                {
                    var videoSrc = m_sourceList.FirstOrDefault(x => x.OutputIndex == drow.OutputIndex);
                    if (videoSrc != null) videoSrc.Enabled = !drow.IsDisabled;
                }

                // Rows without an output number that follow a now disabled output switch to the
                // group leader's follow source. Integer division maps output 6 to 6 / 4 * 4 = 4.
                foreach (var drow in Rows.Where(r => r.OutputIndex == null).ToArray())
                {
                    if (drow.VideoSource != null && drow.VideoSource.OutputIndex != null && !drow.VideoSource.Enabled)
                    {
                        var newVideoSource = m_sourceList.FirstOrDefault(x => x.OutputIndex == drow.VideoSource.OutputIndex / 4 * 4);
                        drow.SetVideoSource(newVideoSource);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an output element and sends or queues it. A numeric source equal to a column
        /// index becomes that column's module id, so "5" becomes column 5's id. Resolution, aspect,
        /// interlace and type are written only when given, and rendered always is.
        /// </summary>
        public static void ConfigVideoOutput(int index, String strSource, String strXRes = null,
                                                String strYRes = null, String strAspectRatio = null,
                                                bool? interlaced = null, bool? isAlpha = null, bool rendered = true,
                                                XElement current_xelement = null, Action<XElement> set_xelement = null, RotationType rotation = null,
                                                bool overlap = false, bool include_alpha = false)
        {

            XElement profileNode = new XElement(
                "output",
                new XAttribute("output_number", index));
            Column col = ColumnList.GetColumnList().FirstOrDefault(c => c.ColumnIndex.ToString().Equals(strSource));
            if (col != null)
            {
                strSource = col.SwitcherModuleId;
            }
            profileNode.SetAttributeValue("source", strSource);

            if (strXRes != null)
                profileNode.SetAttributeValue("xres", strXRes);
            if (strYRes != null)
                profileNode.SetAttributeValue("yres", strYRes);
            if (strAspectRatio != null)
                profileNode.SetAttributeValue("aspect_ratio", strAspectRatio);
            if (interlaced != null)
                profileNode.SetAttributeValue("interlaced", interlaced.Value ? "true" : "false");
            if (isAlpha != null)
                profileNode.SetAttributeValue("type", isAlpha.Value ? "alpha" : "premultiplied");
            profileNode.SetAttributeValue("rendered", rendered ? "true" : "false");
            // Rotation is written only when supported. A null rotation gives "rotation_0", and
            // "_overscan" is appended only when the rotation supports overlap and overlap is on,
            // as in "crop_left_half_overscan".
            if (SupportsRotation)
                profileNode.SetAttributeValue("rotation", rotation == null ? "rotation_0" : $"{rotation.SwitcherValue}{(rotation.SupportsOverlap & overlap ? "_overscan" : string.Empty)}");
            if (SupportsOutputAlpha)
                profileNode.SetAttributeValue("alpha", include_alpha ? "true" : "false");

            // The new element is compared as text with the row's last one, and nothing is cached
            // or sent when they match. Clearing OutputXelement is how callers force a resend.
            if (current_xelement != null && current_xelement.ToString() == profileNode.ToString()) return;

            // Under the lock the row's cache is updated, then the element either replaces any
            // queued element for the same output or is sent at once when no batch is open.
            lock (_batchConfigLock)
            {
                if (set_xelement != null) set_xelement.Invoke(profileNode);
                if (_batchConfigRows != null) _batchConfigRows[index] = profileNode;
                else
                {
                    SendXML(profileNode);
                }
            }
        }

        /// <summary>
        /// Wraps all elements in one switcher_update/outputs message to the switcher. Null or empty
        /// input sends nothing.
        /// </summary>
        public static void SendXML(params XElement[] items)
        {
            if (items == null || items.Length < 1) return;
            XElement mainElement = new XElement(
              "switcher_update", new XElement("outputs", items));
            using (var cmd = new Xml(mainElement.ToString()))
            {
                cmd.Send("switcher:command");
            }
        }

        /// <summary>
        /// Sends raw XML text to the Windows driver; empty or null text is ignored.
        /// </summary>
        public static void SendXMLToWinDriver(string command)
        {
            if (string.IsNullOrEmpty(command)) return;
            using (var cmd = new Xml(command))
            {
                cmd.Send("windowsdriver:command");
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Shared by the property callback and OnGenlockEnabledChanged. The warning shows only when
        /// external genlock settings are visible and the frame is not locked, and nothing happens
        /// before the synchronisation control exists.
        /// </summary>
        private static void UpdateShowGenlockDesyncWarning(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var thisPanel = sender as OutputConfigPanel;

            if (thisPanel == null || thisPanel.TheSynchronizationControl == null)
                return;

            thisPanel.ShowGenlockDesyncWarning =
                thisPanel.TheSynchronizationControl.ShowExternalGenlockSettings
                && !thisPanel.IsGenlockFrameLocked;
        }

        #endregion

        #region Event Handlers

        private void OnGenlockEnabledChanged(object sender, EventArgs e)
        {
            UpdateShowGenlockDesyncWarning(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// A missing or wrongly typed output_index throws inside the try and is ignored. When both
        /// are present, source_index takes priority over source_id in SetOutputSource.
        /// </summary>
        private void SetVideoSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            //message body:
            //  output_index=(int)
            //source_index=(int) optional
            //source_id=(string) optional
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var source_index = (e.HasValue("source_index") ? (int?)(int)e.GetValue("source_index") : null);
                var source_id = e.HasValue("source_id") ? e.GetValue("source_id").ToString() : null;
                SetOutputSource(output_index, source_index, source_id);
            }
            catch { }
        }

        /// <summary>
        /// Example: "mix2_output_source" splits to "mix2", parses 2 and finds the row with
        /// NetworkOutputIndex 1. Its RowIndex is passed on, which matches its position in Rows
        /// because InitRows counts only real rows.
        /// </summary>
        private void SetMixerVideoSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                if (!e.ShortcutName.StartsWith("mix", StringComparison.OrdinalIgnoreCase)) return;
                var mixerIndex = int.Parse(e.ShortcutName.Split('_')[0].Substring("mix".Length));
                var row = Rows.FirstOrDefault(r => r.NetworkOutputIndex == mixerIndex - 1);
                if (row == null) return;
                SetOutputSource(row.RowIndex, null, e.Value.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Selects a row's source by position, by "color:N", or by a column Id or internal name.
        /// The outcome is always a VideoSourceIndex assignment, so the row's own change handling
        /// does the rest, and any exception is swallowed.
        /// </summary>
        private void SetOutputSource(int outputIndex, int? sourceIndex, string sourceName)
        {
            try
            {
                if (outputIndex < 0 || !(outputIndex < Rows.Length)) return;
                var row = Rows[outputIndex];

                if (sourceIndex != null)
                    row.VideoSourceIndex = sourceIndex.Value;
                else if (!String.IsNullOrEmpty(sourceName) && row.SourceItems != null)
                {
                    // "color:N" needs N within the color source array and an item tagged with that
                    // color source. The stored name is normalised to the color source's own Index
                    // before the row's color source, source and index are set.
                    if (sourceName.StartsWith("color:"))
                    {
                        int column;
                        if (int.TryParse(sourceName.Substring("color:".Length), out column) &&
                            column >= 0 && column < ColorGroupInputs.Instance.ColorSources.Length)
                        {
                            var colorSource = ColorGroupInputs.Instance.ColorSources[column];
                            int? index = null;
                            for (var i = 0; i < row.SourceItems.Length; ++i) if (row.SourceItems[i].Tag == colorSource)
                               {
                                   index = i;
                                   break;
                               }
                            if (index != null)
                            {
                                row._sourceName = sourceName = string.Format("color:{0}", colorSource.Index);
                                row.VideoColorSource = colorSource;
                                row.VideoSource = row.SourcesList.FirstOrDefault(x => x.Column != null && String.Compare(x.Column.Id, colorSource.AvailableNamedInput, true) == 0);
                                row.VideoSourceIndex = index.Value;
                            }
                        }
                    }
                    else
                    {
                        // Each int tag is a position in SourcesList. A source matches by column Id
                        // or by internal name, ignoring case, and the loop stops at the first hit.
                        // The color source is cleared before the index changes.
                        int? index = null;
                        for (var i = 0; i < row.SourceItems.Length; ++i)
                            if (row.SourceItems[i].Tag is int && (
                                (row.SourcesList[(int)row.SourceItems[i].Tag].Column != null
                                && string.Compare(row.SourcesList[(int)row.SourceItems[i].Tag].Column.Id, sourceName, true) == 0) ||
                                (string.Compare(row.SourcesList[(int)row.SourceItems[i].Tag].InternalName, sourceName, true) == 0)))
                            {
                                index = i;
                                break;
                            }
                        if (index != null)
                        {
                            row.VideoColorSource = null;
                            row.VideoSourceIndex = index.Value;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Both values are required. An out-of-range output is ignored, and missing or non-int
        /// values throw inside the try and are ignored.
        /// </summary>
        private void SetAudioSourceShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var source_index = (int)e.GetValue("source_index");
                if (output_index < 0 || !(output_index < Rows.Length)) return;
                Rows[output_index].AudioSourceIndex = source_index;
            }
            catch { }
        }

        /// <summary>
        /// Same rules as the audio handler, applied to the signal type index.
        /// </summary>
        private void SetSignalTypeShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var source_index = (int)e.GetValue("source_index");
                if (output_index < 0 || !(output_index < Rows.Length)) return;
                Rows[output_index].SignalTypeIndex = source_index;
            }
            catch { }
        }

        /// <summary>
        /// Same rules again, applied to the connection type index.
        /// </summary>
        private void SetAnalogConnectionShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var source_index = (int)e.GetValue("source_index");
                if (output_index < 0 || !(output_index < Rows.Length)) return;
                Rows[output_index].ConnectionTypeIndex = source_index;
            }
            catch { }
        }

        /// <summary>
        /// An integer value matches Rotations by Value, so "90" picks rotation_90 and "-180" picks
        /// flip_horizontal. Any other text matches SwitcherValue, such as "flip_vertical". Overlap
        /// is optional and applied on its own, even when no rotation matched.
        /// </summary>
        private void SetRotationHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var value_str = e.HasValue("value") ? e.GetValue("value").ToString() : string.Empty;
                int int_value;
                var is_int_value = int.TryParse(value_str, out int_value);
                bool? overlap;
                overlap = null;
                if (e.HasValue("overlap")) overlap = (bool)e.GetValue("overlap");
                if (output_index < 0 || !(output_index < Rows.Length)) return;
                var rotation = Rotations.FirstOrDefault(x => is_int_value ? x.Value == int_value : x.SwitcherValue == value_str);
                if (rotation != null)
                    Rows[output_index].RotationIndex = Rotations.ToList().IndexOf(rotation);
                if (overlap != null)
                    Rows[output_index].Overlap = overlap.Value;
            }
            catch { }
        }

        /// <summary>
        /// The value is compared, ignoring case, with GetSourceName of each combo item's source.
        /// The match sets VideoSourceIndex to the item's position in the combo, not to its tag.
        /// </summary>
        private void Output2Handler(object sender, ShortcutEventArgs e)
        {
            try
            {
                if (!(e.Value is string) || String.IsNullOrEmpty((string)e.Value)) return;
                var row = Rows.FirstOrDefault(r => r.OutputIndex == 1); //get output_1
                if (row == null || row.SourcesList == null || row.VideoSourceCombo == null) return;
                for (var i = 0; i < row.VideoSourceCombo.ItemsCount; ++i)
                {
                    var menuItem = row.VideoSourceCombo.Items[i];
                    if (!(menuItem.Tag is int)) continue;
                    var index = (int)menuItem.Tag;
                    var source = row.SourcesList[index];
                    var name = GetSourceName(source);
                    if (String.IsNullOrEmpty(name)) continue;
                    if (String.Compare(name, (string)e.Value, true) == 0)
                    {
                        row.VideoSourceIndex = i;
                        return;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Setting names are matched case-insensitively, and unknown names are ignored. bool.Parse
        /// throws on text other than true or false, which the catch swallows. The menu checkmarks
        /// are updated to match the new values.
        /// </summary>
        private void OutputSettingsHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                var output_index = (int)e.GetValue("output_index");
                var settings_name = (string)e.GetValue("settings_name");
                var settings_value = (string)e.GetValue("settings_value");
                if (output_index < 0 || !(output_index < Rows.Length)) return; //protect against input out of range
                switch (settings_name.ToLower())
                {
                    case "enabled":
                        Rows[output_index].IsEnabled = bool.Parse(settings_value);
                        break;
                    case "include_alpha":
                        if (SupportsOutputAlpha)
                        {
                            Rows[output_index].IncludeAlpha = bool.Parse(settings_value);
                            if (Rows[output_index].AlphaMenuItem != null)
                                Rows[output_index].AlphaMenuItem.IsChecked = Rows[output_index].IncludeAlpha;
                        }
                        break;
                    case "mix_minus":
                        {
                            Rows[output_index].MixMinusEnabled = bool.Parse(settings_value);
                            if (Rows[output_index].MixMinusMenuItem != null)
                                Rows[output_index].MixMinusMenuItem.IsChecked = Rows[output_index].MixMinusEnabled;
                        }
                        break;
                }
            }
            catch { }
        }

        #endregion
        private void OutputConfigPanel_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region Enums

        /// <summary>
        /// Ptz has no case in SelectTab, so selecting it leaves the current tab unchanged.
        /// </summary>
        public enum OutputTabType
        {
            Ptz,
            Outputs,
            Genlock,
            Record,
            Grab
        }

        #endregion

        #region Panel specific functionality

        public void SelectTab(OutputTabType tabType)
        {
            switch (tabType)
            {
                case OutputTabType.Genlock:
                    TheTabControl.SelectedItem = GenlockSyncTabItem;
                    break;
                case OutputTabType.Outputs:
                    TheTabControl.SelectedItem = OutputTab;
                    break;
                case OutputTabType.Record:
                    TheTabControl.SelectedItem = RecordTab;
                    break;
                case OutputTabType.Grab:
                    TheTabControl.SelectedItem = GrabTab;
                    break;
            }
        }

        /// <summary>
        /// A saved session value overrides the XAML default when it parses. The state is pushed
        /// once by the direct call before the handlers are attached, so setting IsChecked here does
        /// not fire FailsafeEnabledChanged a second time.
        /// </summary>
        private void InitOutputTypes()
        {
            bool outVal = false;
            outVal = (bool)EnableFailsafe_Checkbox.IsChecked;
            if (Boolean.TryParse(SessionHandler.GetSessionHandler().GetAttribute("failsafe_enabled"), out outVal))
            {
                EnableFailsafe_Checkbox.IsChecked = outVal;
            }
            FailsafeEnabledChanged(this, EventArgs.Empty);
            EnableFailsafe_Checkbox.Checked += FailsafeEnabledChanged;
            EnableFailsafe_Checkbox.Unchecked += FailsafeEnabledChanged;
        }

        private void HandleFirstLoaded()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            InitOutputTypes();

        }

        /// <summary>
        /// WPF raises Loaded each time the control re-enters the visual tree, so this flag makes
        /// first-load setup and its event subscriptions run once.
        /// </summary>
        private bool m_Loaded = false;
        private void OnLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (!m_Loaded)
            {
                m_Loaded = true;
                HandleFirstLoaded();
            }
        }

        #endregion

        /// <summary>
        /// Gives null without output hardware, a row, an output number or a signal type. A
        /// following row uses the followed output's format, looked up by position in Rows and
        /// bounds-checked. An exact signal type and aspect match wins; otherwise the first format
        /// with that signal type is used. Example: "720p (4:3)" with no 4:3 entry gives the first
        /// 720p format.
        /// </summary>
        private Nullable<ConnectionFormat> GetFormat(OutputConfigRow row)
        {
            if (!OutputHardwareExists || row == null || row.OutputIndex == null)
                return null;
            int? followOutput;
            GetVideoSource(row, false, out followOutput);
            if (followOutput != null && (followOutput.Value < 0 || followOutput.Value >= Rows.Length))
                return null;
            if (followOutput != null) return GetFormat(Rows[followOutput.Value]);
            if (row.SignalType == null) return null;
            var s = row.SignalType.Split(' ');
            var signalType = s[0];
            var aspectRatio = s.Length > 1 ? s[1].Trim('(', ')') : $"{SwitcherProperties.AspectRatioX}:{SwitcherProperties.AspectRatioY}";

            Nullable<ConnectionFormat> signalTypeFormat = null;
            Nullable<ConnectionFormat> anySignalTypeFormat = null;
            foreach (var fmt in _formats)
            {
                if (fmt.m_signal_type == signalType && fmt.m_aspectratio == aspectRatio)
                {
                    signalTypeFormat = fmt;
                    break;
                }
                if (anySignalTypeFormat == null && fmt.m_signal_type == signalType)
                    anySignalTypeFormat = fmt;
            }
            return signalTypeFormat ?? anySignalTypeFormat;
        }

        private void CloseClicked(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops it from routing further before the close request is
            // raised.
            e.Handled = true;
            if (RequestClose != null) RequestClose(this, EventArgs.Empty);
        }

        /// <summary>
        /// Enter commits a valid, non-empty name to the binding source; otherwise UpdateTarget puts
        /// back the bound value. Escape always reverts.
        /// </summary>
        private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            var text = sender as TextBox;
            if (text == null) return;
            var exp = BindingOperations.GetBindingExpression(text, TextBox.TextProperty);
            if (exp == null) return;
            if (e.Key == Key.Return)
            {
                var isValid = ValidateTextWithNetworkOutputIds(text);

                if (isValid && !String.IsNullOrEmpty(text.Text))
                    exp.UpdateSource();
                else
                    exp.UpdateTarget();
            }
            else if (e.Key == Key.Escape)
            {
                exp.UpdateTarget();
            }
        }
        /// <summary>
        /// Same rule as pressing Enter. A committed edit also clears keyboard focus, while an
        /// invalid or empty edit just reverts.
        /// </summary>
        private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            var text = sender as TextBox;
            if (text == null) return;
            var isValid = ValidateTextWithNetworkOutputIds(text);
            var exp = BindingOperations.GetBindingExpression(text, TextBox.TextProperty);
            if (exp == null) return;
            if (isValid && !String.IsNullOrEmpty(text.Text))
            {
                exp.UpdateSource();
                Keyboard.ClearFocus();
            }
            else
            {
                exp.UpdateTarget();
            }
        }

        /// <summary>
        /// Rejects non-TextBox senders and any text equal, ignoring case, to a network output
        /// clone's Id. Example: with an existing Id "MIX 1", typing "mix 1" fails. A box left at
        /// its own current Id also fails and simply reverts.
        /// </summary>
        protected bool ValidateTextWithNetworkOutputIds(FrameworkElement srcElement)
        {
            var text = srcElement as TextBox;

            if (text == null) return false;
            var outputNames = this.NetoutOutputClones;

            foreach (var outputSettings in outputNames)
            {
                if (String.Equals(text.Text, outputSettings.Id, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        #region AudioMixer

        /// <summary>
        /// Separate from AudioOutputMgr. Vutimer_Tick reads meter levels from its VuLookup and does
        /// nothing while it is null.
        /// </summary>
        public IConfiguresAudioOutputs AudioMixer { get; set; }

        #endregion
        public bool PassedLCCVersionCheck { get; set; } = false;
        /// <summary>
        /// Re-evaluated on every access and requires all three conditions, so its value can change
        /// after the rows were built if PassedLCCVersionCheck changes.
        /// </summary>
        public bool EnableLCCReturnOptions => Versions.CLR.Access.Setting("/features/lcc_return_options").Equals("true", StringComparison.OrdinalIgnoreCase) && PassedLCCVersionCheck && EnabledAppDesktop;
        public Nullable<int> ProgramOutputIndex
        {
            get { return (Nullable<int>)GetValue(ProgramOutputIndexProperty); }
            set { SetValue(ProgramOutputIndexProperty, value); }
        }
        /// <summary>
        /// Defaults to 0 until the first UpdateVideoSource recomputes it from the rows' program
        /// flags.
        /// </summary>
        public static readonly DependencyProperty ProgramOutputIndexProperty =
            DependencyProperty.Register("ProgramOutputIndex", typeof(Nullable<int>), typeof(OutputConfigPanel),
                                        new PropertyMetadata(0));


        public Nullable<int> PreviewOutputIndex
        {
            get { return (Nullable<int>)GetValue(PreviewOutputIndexProperty); }
            set { SetValue(PreviewOutputIndexProperty, value); }
        }
        /// <summary>
        /// Defaults to null until UpdateVideoSource finds a row flagged as preview.
        /// </summary>
        public static readonly DependencyProperty PreviewOutputIndexProperty =
            DependencyProperty.Register("PreviewOutputIndex", typeof(Nullable<int>), typeof(OutputConfigPanel));

        /// <summary>
        /// Real rows only, in order: network outputs, streams, case displays, return row. Shortcut
        /// handlers and the indexer use positions here.
        /// </summary>
        public Modules.UI.OutputConfig.OutputConfigRow[] Rows { get; private set; }
        public Modules.UI.OutputConfig.OutputConfigRow[] UIRows
        {
            get { return (Modules.UI.OutputConfig.OutputConfigRow[])GetValue(UIRowsProperty); }
            set { SetValue(UIRowsProperty, value); }
        }
        /// <summary>
        /// Same rows as Rows plus an Empty separator before each later row group, used for display.
        /// </summary>
        public static readonly DependencyProperty UIRowsProperty =
            DependencyProperty.Register("UIRows", typeof(Modules.UI.OutputConfig.OutputConfigRow[]), typeof(OutputConfigPanel));

        private void InitRows()
        {

            CreateSourcesList();
            // Sample rate text for formats. Example: a non-interlaced switcher at 59.94 gives "60"
            // for progressive formats and "30" for interlaced ones. On an interlaced switcher both
            // use the rounded frame rate.
            var sampleratep = Math.Ceiling(SwitcherProperties.Framerate).ToString();
            var sampleratei = SwitcherProperties.Interlaced ? sampleratep : Math.Ceiling(SwitcherProperties.Framerate / 2).ToString();
            // Keeps formats whose sample rate matches their scan type for the current PAL setting.
            // The query is deferred, so it is re-run on each enumeration.
            _formats =
                SourceHelper.GetConnectionAllFormats(SwitcherProperties.PAL).Where(
                    x => x.m_sample_rate == (x.m_isInterlaced ? sampleratei : sampleratep));
            // Keeps one format per signal type, sample rate and connection combination, then
            // reduces them to distinct signal types in first-seen order.
            var groupByResolution =
                _formats.GroupBy(x => string.Format("{0}{1}:{2}", x.m_signal_type, x.m_sample_rate, x.m_connection_type)).Select(
                    x => x.First());
            _signalTypes = groupByResolution.GroupBy(x => x.m_signal_type).Select(x => x.Key).ToArray();

            var rowIndices = Enumerable.Range(0, NumberOfNetworkOutputs);
            int rowIndex = 0;
            var rowsToStuff = new List<Modules.UI.OutputConfig.OutputConfigRow>(
                rowIndices.Select(
                index =>
                {
                    // The HDMI outputs are the last ones. Example: 6 network outputs with 2 HDMI
                    // give externIdx 4, so outputs 4 and 5 get hdmiIdx 0 and 1 and the others
                    // null.
                    int externIdx = NumberOfNetworkOutputs - NumberOfHdmiOutputs;
                    int? hdmiIdx = (index < externIdx || index >= externIdx + NumberOfHdmiOutputs) ? null : (int?)(index - externIdx);

                    // Rows beyond the clone list get no clone. The title then falls back to the
                    // localized "MixAllCaps" text plus the output number.
                    var outputClone = index < NetoutOutputClones.Count()
                                         ? NetoutOutputClones[index]
                                         : null;

                    return new Modules.UI.OutputConfig.OutputConfigRow(
                        rowIndex++,
                        m_sourceList,
                        _followSourceIndices,
                        _formats,
                        _signalTypes,
                        AudioOutputMgr,
                        outputClone, index == 0,
                        (index >= NumStandardOutputs) ? (int?)(NumStandardOutputs + hdmiIdx) : index,
                        index,
                        index,
                        hdmiIdx, false, false)
                    {
                        HasVideo = true,
                        HasAudio = true,
                        HasSignalType = true,
                        HasConnectionType = index < NumStandardOutputs,
                        HDMIIndex = hdmiIdx,
                        RowTitle = ((NetoutOutputClones != null) && (index < NetoutOutputClones.Count) && (!String.IsNullOrEmpty(NetoutOutputClones[index].Id))) ? NetoutOutputClones[index].Id : String.Format("{0} {1}", Framework.UI.Localization.LocalizedString.GetStringResource("MixAllCaps"), index + 1),
                        AudioInputNames = m_AudioInputNames
                    };
                }));
            // Each streaming row gets its own separator in UIRows, and rowIndex advances only for
            // real rows.
            for (int i = 0; i < NumberOfStreamings; i++)
            {
                rowsToStuff.Add(Modules.UI.OutputConfig.OutputConfigRow.Empty);
                var recordRow = new Modules.UI.OutputConfig.OutputConfigRow(
                    rowIndex++, m_sourceList, _followSourceIndices, _formats, _signalTypes,
                    AudioOutputMgr, null, false,
                    null, null, null, null, false, false)
                {
                    HasVideo = true,
                    HasAudio = true,
                    StreamingIndex = i,
                    IsFollower = true,
                    RowTitle = Framework.UI.Localization.LocalizedString.GetStringResource(StreamingAudioNames[i]),
                    AudioInputNames = m_AudioInputNames
                };
                // Gain changes are written to the record slot as dB without saving;
                // GainFinishedEditing saves them later. AGC changes are written and saved at once.
                // Slots that do not exist yet are skipped.
                recordRow.PropertyChanged += (s, e) =>
                {
                    var row = s as Modules.UI.OutputConfig.OutputConfigRow;
                    if (row == null || row.StreamingIndex == null) return;

                    if (e.PropertyName != "Gain" && e.PropertyName != "AGC") return;

                    var recorder = GetSwitcherRecord();
                    if (recorder == null) return;
                    if (!(recorder.Outputs.Count > row.StreamingIndex.Value)) return;
                    if (e.PropertyName == "Gain")
                        recorder.Outputs[row.StreamingIndex.Value].AudioSettings.LevelDB = (float)Components.UI.AudioMixer.AudioUtilities.RatioToDB(row.Gain);
                    else if (e.PropertyName == "AGC")
                    {
                        recorder.Outputs[row.StreamingIndex.Value].AudioSettings.AGC = row.AGC;
                        Serialize();
                    }

                };
                rowsToStuff.Add(recordRow);
            }
            // A single separator precedes all case display rows, which share the current case
            // display layout.
            if (NumberOfCaseDisplays > 0)
            {
                rowsToStuff.Add(Modules.UI.OutputConfig.OutputConfigRow.Empty);
                rowsToStuff.AddRange(Enumerable.Range(0, NumberOfCaseDisplays).Select(
                    index => new Modules.UI.OutputConfig.OutputConfigRow(rowIndex++, m_sourceList, _followSourceIndices, _formats, _signalTypes,
                        AudioOutputMgr, null, false,
                        null, null, null, null, false, false)
                    {
                        CaseDisplayIndex = index,
                        CaseDisplayIso = _caseDisplayIso,
                        HasVideo = true,
                        IsFollower = true,
                        RowTitle = "CASE DISPLAY",
                        AudioInputNames = m_AudioInputNames
                    }));
            }
            // The return row is created with its last two flags true and is titled "APP RETURN".
            if (EnableLCCReturnOptions)
            {
                rowsToStuff.Add(Modules.UI.OutputConfig.OutputConfigRow.Empty);
                var recordRow = new Modules.UI.OutputConfig.OutputConfigRow(
                    rowIndex++, m_sourceList, _followSourceIndices, _formats, _signalTypes,
                    AudioOutputMgr, null, false,
                    null, null, null, null, true, true)
                {
                    HasVideo = true,
                    HasAudio = true,
                    RowTitle = "APP RETURN",
                    AudioInputNames = m_AudioInputNames
                };
                // Gain changes on the return row are sent to the Windows driver as dB and saved to
                // the session.
                recordRow.PropertyChanged += (s, e) =>
                {
                    var row = s as Modules.UI.OutputConfig.OutputConfigRow;
                    if (row == null) return;

                    if (e.PropertyName == "Gain")
                    {
                        SendXMLToWinDriver($"<windows_driver_audio_setting gain_db=\"{ ((float)Components.UI.AudioMixer.AudioUtilities.RatioToDB(row.Gain)).ToString()}\"></windows_driver_audio_setting>");
                        Serialize();
                    }
                };
                rowsToStuff.Add(recordRow);
            }
            // Separators and nulls are filtered out, so RowIndex values match positions in Rows.
            Rows = rowsToStuff.Where(x => x != null && x != Modules.UI.OutputConfig.OutputConfigRow.Empty).ToArray();
            UIRows = rowsToStuff.ToArray();
            // Saved state is loaded before the Changed handlers are attached below, so restoring
            // rows does not trigger RowChanged or Serialize.
            Deserialize();

            // On a worker thread, the record gets at least one slot per stream, plus a new slot
            // for the return row on each pass when one exists. Each row's AGC, gain and indices
            // are then copied in, repeating until ChangedAndSync succeeds.
            if ((NumberOfStreamings > 0) || EnableLCCReturnOptions)
                Task.Run(
                    new Action(() =>
                    {
                        var recorder = GetSwitcherRecord();
                        if (recorder == null) return;
                        using (var cb = new Framework.UI.Video.RootViewModel.ChangeBlock(recorder))
                            do
                            {
                                while (recorder.Outputs.Count < NumberOfStreamings) recorder.AddDefaultItemToList("Outputs");

                                var lccIndex = -1;
                                if (EnableLCCReturnOptions && Rows.Any(x => x.IsReturnOptions))
                                {
                                    lccIndex = recorder.Outputs.Count;
                                    recorder.AddDefaultItemToList("Outputs");
                                }
                                foreach (var rcrow in Rows.Where(x => x.StreamingIndex != null || x.IsReturnOptions))
                                {
                                    if (!rcrow.IsReturnOptions && !(rcrow.StreamingIndex.Value < recorder.Outputs.Count)) continue;
                                    var record = recorder.Outputs[!rcrow.IsReturnOptions || (lccIndex < 0) ? rcrow.StreamingIndex.Value : lccIndex];
                                    record.AudioSettings.AGC = rcrow.AGC;
                                    record.AudioSettings.LevelDB = (float)Components.UI.VideoControls.AudioUtilities.RatioToDB(rcrow.Gain);
                                    record.VideoOutputIndex = rcrow.VideoSourceIndex;
                                    record.AudioOutputIndex = rcrow.AudioSourceIndex;
                                }
                            } while (!recorder.ChangedAndSync(cb));
                    }));

            // some configuring might happen when we update the source list above but switcher may not be loaded in that case
            // so we need to update all the rows again - this can probably be optimized
            BeginConfigOutputBatch();
            // Each row first re-resolves its selection against the rebuilt list, then video, audio
            // and rotation are pushed inside the open batch. ConfigureHardwareOutput and
            // ConfigureStreamOutput return early while IsLoading is set, and it is cleared only
            // after this first round.
            foreach (var row in Rows)
            {
                row.UpdateVideoSource(m_sourceList);
                UpdateVideoSource(row);
                UpdateAudioSource(row);
                UpdateRotation(row);
                row.Changed += RowChanged;
                row.IsLoading = false;
            };
            EndConfigOutputBatch();

            // The event is copied to a local before the null check, so a handler removed in
            // between cannot cause a null call.
            var handlers = RowsCreated;
            if (handlers != null) handlers(this, new EventArgs());
        }

        /// <summary>
        /// Saves all rows once a gain edit finishes, since the streaming rows' gain handler does
        /// not save.
        /// </summary>
        private void GainFinishedEditing(object sender, EventArgs e)
        {
            Serialize();
        }

        /// <summary>
        /// Saves every row's SaveState under output_config/rows in the session, replacing the
        /// earlier element.
        /// </summary>
        private void Serialize()
        {
            var element = new XElement("output_config",
                                       new XElement("rows", Rows.Select(x => x.SaveState())));
            SessionHandler.GetSessionHandler().SetXmlElement(element, false);
        }
        /// <summary>
        /// Rows are matched by position and only the shorter count is loaded. Example: 5 saved rows
        /// and 7 current rows restore the first 5.
        /// </summary>
        private void Deserialize()
        {
            var element = SessionHandler.GetSessionHandler().GetXmlElement("output_config");
            if (element == null) return;
            var rows = element.Element("rows");
            if (rows == null) return;
            var rowsArray = rows.Elements("output_config_row").ToArray();
            for (int i = 0; i < Math.Min(Rows.Length, rowsArray.Length); i++)
            {
                Rows[i].LoadState(rowsArray[i]);
            }
        }

        #region Handlers
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        /// <summary>
        /// Whenever the record service becomes available, the control is bound to its output
        /// recorders. The first call passes null arguments so it always runs; later ones react only
        /// to NDIOutputRecordRows changes, and the assignment goes through
        /// NetUtilities.InvokeIfNecessary.
        /// </summary>
        private void RecordItemsControl_Initialized(object sender, EventArgs e)
        {
            Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IRecordService>(
                    (service) =>
                    {
                        PropertyChangedEventHandler x = (s, args) =>
                        {
                            if (args != null && args.PropertyName != "NDIOutputRecordRows") return;
                            Components.UI.Services.Interfaces.Services.IRecordRow[] recorders = service.GetOutputRecorders();
                            if (recorders != null)
                                Framework.UI.NetUtilities.InvokeIfNecessary<IEnumerable>(() =>
                                {
                                    ((ItemsControl)sender).ItemsSource = recorders;
                                    return recorders;
                                });
                        };
                        x(null, null);
                        var notifier = service as INotifyPropertyChanged;
                        if (notifier != null) notifier.PropertyChanged += x;
                    }
                    );
        }
        /// <summary>
        /// Same pattern as the record list, but the grab sources are reloaded on every property
        /// change of the service.
        /// </summary>
        private void GrabItemsControl_Initialized(object sender, EventArgs e)
        {
            Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IGrabService>(
                (service) =>
                {
                    PropertyChangedEventHandler x = (s, args) =>
                    {
                        var sources = service.GetOutputGrabSources();
                        if (sources != null)
                            Framework.UI.NetUtilities.InvokeIfNecessary<IEnumerable>(() =>
                            {
                                ((ItemsControl)sender).ItemsSource = sources;
                                return sources;
                            });
                    };
                    x(null, null);
                    var notifier = service as INotifyPropertyChanged;
                    if (notifier != null) notifier.PropertyChanged += x;
                }
                );
        }

        /// <summary>
        /// Works like an accordion: every other expander under the nearest StackPanel ancestor is
        /// collapsed when one expands.
        /// </summary>
        private void AdvancedExpander_Expanded(object sender, RoutedEventArgs e)
        {
            var panel = sender as DependencyObject;
            var outerPanel = ControlsHelper.FindSpecificVisualParent<StackPanel>(panel);
            if (outerPanel == null) return;
            foreach (var child in outerPanel.Children)
            {
                var elm = child as DependencyObject;
                var expander = ControlsHelper.FindDeepVisualChild<Expander>(elm);
                if (expander != null && expander != sender)
                    expander.IsExpanded = false;
            }
        }

        #endregion

        /// <summary>
        /// Entry of the Rotations table. Value is the numeric key for integer shortcut values,
        /// SwitcherValue is the text sent to the switcher, and SupportsOverlap allows the
        /// "_overscan" suffix.
        /// </summary>
        public class RotationType
        {
            public string Name;
            public float Value;
            public string SwitcherValue;
            public bool SupportsOverlap;
            public bool MenuBreak;
            public string StartCat;
            public bool EndCat;
            public string IconResource;
            public bool AppendOverlapMenu;
            public bool KeepSessionAspect;

            /// <summary>
            /// Only name, value, switcher value, overlap support and icon are set here. The menu
            /// flags keep their defaults unless an object initializer sets them, as the Rotations
            /// table does.
            /// </summary>
            public RotationType(string name, float value, string switcher_value, bool supportsOverlap = false, string iconResource = null)
            {
                Name = name;
                Value = value;
                SwitcherValue = switcher_value;
                SupportsOverlap = supportsOverlap;
                IconResource = iconResource;
            }
        }
    }
}
