/*
 * Starts the NDI viewer and serves as both its RemoteCaptureApp and its IExtApp. OnStartup runs in
 * a fixed order: base start-up, then the session folder, then the external input view model, then
 * the per-input lists sized from the settings, then the recorder list, and last the main window.
 * The overridden properties expose these fields to the base class and the window, and OnExit
 * disposes the view model. The explicit IExtApp members give fixed counts and offsets, plus empty
 * configurations for the features the viewer leaves unused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Framework.UI.Video;

namespace NDIViewer
{
    /// <summary>
    /// The NDI viewer program: it keeps the session, makes the inputs' source controllers (their sources are
    /// the NDI sources found on the network) and the record configuration, then shows the MainWindow.
    /// </summary>
    public partial class App : RemoteCaptureApp, IExtApp
    {
        /// <summary>The record popup has a button for each of four recorders.</summary>
        private const int NumRecorders = 4;

        /// <summary>
        /// These readonly objects are made when the App is constructed, so the overrides return the
        /// same instances before and after start-up.
        /// </summary>
        private readonly AppSettings m_Settings = new AppSettings();
        private readonly SwitcherDisplaySettings m_SwitcherDisplaySettings = new SwitcherDisplaySettings();
        private readonly Framework.UI.Video.Record.Configuration m_RecordConfiguration = new Framework.UI.Video.Record.Configuration();
        private readonly Controllers m_Controllers = new Controllers();
        /// <summary>
        /// These stay null until OnStartup fills them, so AlphaMatteSourceInputList and the two
        /// controller lists return null before then.
        /// </summary>
        private List<AlphaMatteSourceInput> m_AlphaMatteSourceInputList;
        private List<ExternalInputSourceController> m_ExtInputVideoSourceControllerList;
        private List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList;
        private ExternalInputViewModel m_ExternalInputViewModel;

        public override SwitcherDisplaySettings SwitcherDisplaySettings => m_SwitcherDisplaySettings;
        public override int NumInputs => m_Settings.NumInputs;
        public override bool SupportSecondaryMonitor => m_Settings.SupportSecondaryMonitor;
        public override bool SupportsFullFramePreview => m_Settings.SupportsFullFramePreview;
        public override bool HasFourInputs => m_Settings.HasFourInputs;
        public override List<AlphaMatteSourceInput> AlphaMatteSourceInputList => m_AlphaMatteSourceInputList;
        public override Framework.UI.Video.Record.Configuration RecordConfiguration => m_RecordConfiguration;
        public override Controllers Controllers => m_Controllers;
        public override List<ExternalInputSourceController> ExtInputVideoSourceControllerList => m_ExtInputVideoSourceControllerList;
        public override List<ExternalInputSourceController> ExtInputAudioSourceControllerList => m_ExtInputAudioSourceControllerList;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Base start-up runs before the session and the view model are set up.
            base.OnStartup(e);

            // Session data is kept in an NDIViewer folder under the user's local application data.
            SessionHandler.GetSessionHandler().InitSessionHandler(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NDIViewer"), true);

            m_ExternalInputViewModel = new ExternalInputViewModel(this);
            m_ExternalInputViewModel.InitRemoteIdentifySources();

            // NumInputs is read once, so the three lists below all get the same length.
            int numInputs = NumInputs;
            m_AlphaMatteSourceInputList = Enumerable.Range(0, numInputs).Select(i => new AlphaMatteSourceInput()).ToList();
            // Video and audio get separate controller lists, and each controller carries its input
            // index i. With 4 inputs, each list holds indices 0 to 3.
            m_ExtInputVideoSourceControllerList = Enumerable.Range(0, numInputs).Select(i => new ExternalInputSourceController(null, i, m_ExternalInputViewModel)).ToList();
            m_ExtInputAudioSourceControllerList = Enumerable.Range(0, numInputs).Select(i => new ExternalInputSourceController(null, i, m_ExternalInputViewModel)).ToList();
            // Tops the list up to four recorders and never removes any. If one recorder is already
            // present, three defaults are added; with four or more, nothing is added.
            while (m_RecordConfiguration.Recorders.Count < NumRecorders)
                m_RecordConfiguration.AddDefaultItemToList("Recorders");

            Window = new MainWindow(this);
            // Setting MainWindow makes the new window the application's main window.
            MainWindow = Window;
            Window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The null check covers an exit that happens before OnStartup has created the view
            // model.
            m_ExternalInputViewModel?.Dispose();
            base.OnExit(e);
        }

        // What the external source view model reads of its program: the viewer's inputs are all network inputs.
        private readonly Framework.UI.Video.Network.Output.Configuration m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration();
        int IExtApp.NumSwitcherInputs => NumInputs;
        /// <summary>
        /// Network inputs start at index 0 and media indices start after them. With 4 inputs, the
        /// two offsets are 0 and 4.
        /// </summary>
        int IExtApp.NumNetInOffsetIndex => 0;
        int IExtApp.NumNetInputMediaOffsetIndex => NumInputs;
        int IExtApp.NumOverlayInputs => 0;
        int IExtApp.GetNumTotalIOChannels() => NumInputs;
        Framework.UI.Video.Network.Output.Configuration IExtApp.NetworkOutputConfiguration => m_NetworkOutputConfiguration;
        /// <summary>
        /// Each of these is an empty configuration made once per App and returned unchanged on
        /// every read.
        /// </summary>
        Framework.UI.Video.CombineVideo.Configuration IExtApp.CombineVideoConfiguration { get; } = new Framework.UI.Video.CombineVideo.Configuration();
        List<ExternalOutputSourceController> IExtApp.ExtOutputAudioSourceControllerList { get; } = new List<ExternalOutputSourceController>();
        Framework.UI.Video.Switcher.InputPriority.InputPriority IExtApp.SwitcherInputPriority { get; } = new Framework.UI.Video.Switcher.InputPriority.InputPriority();
        Components.UI.VideoControls.TeeConfig IExtApp.TeeConfig { get; } = new Components.UI.VideoControls.TeeConfig();
        Components.UI.VideoControls.TeeSoundConfig IExtApp.TeeSoundConfig { get; } = new Components.UI.VideoControls.TeeSoundConfig();
        Framework.UI.Video.Playback.Configuration IExtApp.PlaybackSettings { get; } = new Framework.UI.Video.Playback.Configuration();
        Framework.UI.Video.CombInputSettings IExtApp.SwitcherInputSettings { get; } = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
    }
}
