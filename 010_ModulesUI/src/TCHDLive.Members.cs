/*
 * Declares the live window's shared state and its smaller handlers. The IExtApp counts are
 * recomputed on each read from the column list and from the network output lists held in _TcModel,
 * so they follow configuration changes without caching. Previews and iso monitors register
 * themselves through OnPreviewLoaded and are kept in lists that later output and layout updates
 * walk. The pane show and hide helpers record each collapsed flag in the session, and key events
 * and the keyboard hook feed the shared Shortcuts object. Exit runs CleanUpForExit once and then
 * Dispose, which stops the update timer and the hook and completes both blocking queues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using FrameWork.Win32Utilities;
using Framework.UI.Admin;
using Framework.UI.Video.Network.Output;

namespace Modules.UI
{
    /// <summary>
    /// The members of the live window that its other files use but none declares: its state, the
    /// engine's command server, pane layout, shortcut handlers and the interfaces it implements.
    /// </summary>
    public partial class TCHDLive
    {
        /// <summary>Name under which the window's command server (TCHDCommand) listens for the engine.</summary>
        public const string CommandServerName = "tchdlive:command";

        /// <summary>
        /// Logger named "state_set", internal so the module's other classes can trace state sets
        /// through it.
        /// </summary>
        internal static readonly Framework.UI.Logging.Logger logger_state_set_trace = new Framework.UI.Logging.Logger("state_set");

        /// <summary>
        /// Holds the display settings and the network output lists that the Netout properties and
        /// GetSwitcherHandle read.
        /// </summary>
        private readonly TcModel _TcModel = new TcModel();
        /// <summary>
        /// Read once when the window is constructed. A missing product config passes a null script
        /// path to Load.
        /// </summary>
        private readonly Framework.UI.Video.Launcher.LauncherConfiguration _launcherConfiguration =
            Framework.UI.Video.Launcher.LauncherConfiguration.Load(ProductConfigRetriever.GetProductConfig()?.LauncherScriptPath);

        private TCHDCommand m_TCHDCommand;
        private SwitcherEventsServer m_SwitcherEventsServer;
        private NotificationSystemServer m_NotificationSystemServer;
        private Components.UI.DDR.SharedPlaylistFinderReceiver m_SharedPlaylistFinderReceiver;
        private ExternalInputViewModel m_ExternalInputViewModel;
        private Components.UI.DDR.DdrRunLog m_DdrRunLog;
        private WorkspaceManager m_WorkspaceManager;
        private Components.UI.Macros.GlobalVariablesConfiguration m_GlobalVariables;
        private readonly TcWndProc _TcWndProc = new TcWndProc();
        private Framework.UI.KeyboardHook _KeyboardHook;
        private DispatcherTimer _UpdateStateTimer;
        private readonly Framework.UI.Video.WebServer.PageDictionary _pgDict = new Framework.UI.Video.WebServer.PageDictionary();
        /// <summary>
        /// Both queues end in Dispose through CompleteAdding, which lets a consumer blocked on them
        /// finish.
        /// </summary>
        private readonly BlockingCollection<object> _ShortcutStatesFc4Queue = new BlockingCollection<object>();
        private readonly BlockingCollection<object> _TallyQueue = new BlockingCollection<object>();
        /// <summary>
        /// Builds a new array over the same two queues on every read.
        /// </summary>
        private BlockingCollection<object>[] _tallyCollections => new[] { _ShortcutStatesFc4Queue, _TallyQueue };
        private readonly object _ShortcutStatesFc4Lock = new object();
        private ShortcutStateConfiguration _shortcutStateConfiguration;
        /// <summary>
        /// Window handles start as zero, meaning none.
        /// </summary>
        private IntPtr _LastParentWindow = IntPtr.Zero;
        private IntPtr m_HideEvent = IntPtr.Zero;
        private bool _isHLC100;
        /// <summary>
        /// While true, OnSaveForExit stores the media pane height in the session.
        /// </summary>
        private bool _serializeOnExit = true;
        private bool m_Loaded;
        private bool m_MacrosInitialized;
        private bool m_HasCleanedUp;
        /// <summary>
        /// Volatile, so a thread reading the flag sees the value set by Dispose or
        /// OnApplicationExit without a lock.
        /// </summary>
        private volatile bool m_ShuttingDown;
        private bool m_liveCallConnectNotification;
        private string m_ProcessToLaunchOnExit;
        private string m_ExitProcessArgs;
        private ColumnList m_ColumnList;
        private MePreviewManager m_MePreviewManager;
        private LaunchExeAgent launchExeAgent;
        private ProcessAutoPlay processAutoPlay;
        private Window m_Editor;
        private Window m_TitleEditor;
        private ExternalOutputPhoneController m_ExternalOutputPhoneController;
        /// <summary>
        /// Previews registered by OnPreviewLoaded; each appears once.
        /// </summary>
        private readonly List<OpenGLPreview> m_PreviewRECTS = new List<OpenGLPreview>();
        /// <summary>
        /// Iso monitors registered by OnPreviewLoaded; UpdateIsoMonitors walks them after a layout
        /// change.
        /// </summary>
        private readonly List<Components.UI.IsoMonitors.IsoMonitorLayout> m_IsoMonitors = new List<Components.UI.IsoMonitors.IsoMonitorLayout>();
        /// <summary>
        /// The video and audio input lists are filled by InitExternalSourceControllers with one
        /// controller per switcher input.
        /// </summary>
        private readonly List<ExternalInputSourceController> m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
        private readonly List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
        /// <summary>
        /// HandleExtOutputAudioSourceChanges attaches its handler to the controllers in this list
        /// at the time it runs.
        /// </summary>
        private readonly List<ExternalOutputSourceController> m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();
        private readonly TeeConfig m_TeeConfig = new TeeConfig();
        private readonly TeeSoundConfig m_TeeSoundConfig = new TeeSoundConfig();
        private EventHandler<TextSliderValueChangedEventArgs> ddrDelaySliderHandler;

        public TopBar TopBarControl { get; private set; }
        public XDDelegateManager DelegateManager { get; set; }
        public Components.UI.StreamUpdate.Updater UpdaterInstance { get; private set; }
        public bool IsXamlInitialized { get; private set; }
        public Brush SwitcherTabColor { get; set; }
        public bool HasCleanedUp => m_HasCleanedUp;

        /// <summary>
        /// These four read through to _TcModel's lists, so they see its current content.
        /// </summary>
        public List<Output> NetoutHwInputs => _TcModel.NetoutHwInputs;
        public List<Output> NetoutDdrInputs => _TcModel.NetoutDdrInputs;
        public List<Output> NetoutBfrInputs => _TcModel.NetoutBfrInputs;
        public List<Output> NetoutOutputClones => _TcModel.NetOutOutputClones;
        public List<Framework.UI.Video.Record.Configuration.Recorder> RecorderHwInputs { get; } = new List<Framework.UI.Video.Record.Configuration.Recorder>();
        public List<Framework.UI.Video.Record.Configuration.Recorder> RecorderOutputClones { get; } = new List<Framework.UI.Video.Record.Configuration.Recorder>();
        public Framework.UI.Video.Record.Configuration RecordConfiguration { get; } = new Framework.UI.Video.Record.Configuration();

        #region IExtApp

        /// <summary>
        /// Counts skip null entries and give 0 when there is no column list.
        /// </summary>
        public int NumInputs => ColumnList.GetColumnList()?.Count(c => c != null && c.Type == ColumnType.Input) ?? 0;
        public int NumSwitcherInputs => ColumnList.GetColumnList()?.Count(c => c != null && c.SwitcherInputNumber.HasValue) ?? 0;
        public int NumNetInOffsetIndex => NumInputs;
        /// <summary>
        /// Media net inputs follow the hardware net inputs: 8 inputs and 4 entries in
        /// NetoutHwInputs put the net input offset at 8 and this one at 12.
        /// </summary>
        public int NumNetInputMediaOffsetIndex => NumInputs + NetoutHwInputs.Count;
        public int NumOverlayInputs => ColumnList.GetColumnList()?.Count(c => c != null && c.Type == ColumnType.Other) ?? 0;
        public Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration { get; } = new Framework.UI.Video.CombineVideo.Configuration();
        public List<ExternalInputSourceController> ExtInputVideoSourceControllerList => m_ExtInputVideoSourceControllerList;
        public List<ExternalInputSourceController> ExtInputAudioSourceControllerList => m_ExtInputAudioSourceControllerList;
        public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList => m_ExtOutputAudioSourceControllerList;
        public Framework.UI.Video.Switcher.InputPriority.InputPriority SwitcherInputPriority { get; } = new Framework.UI.Video.Switcher.InputPriority.InputPriority();
        public TeeConfig TeeConfig => m_TeeConfig;
        public TeeSoundConfig TeeSoundConfig => m_TeeSoundConfig;
        public Controllers Controllers { get; } = new Controllers();
        public Framework.UI.Video.Playback.Configuration PlaybackSettings { get; } = new Framework.UI.Video.Playback.Configuration();
        public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get; } = new Framework.UI.Video.Network.Output.Configuration();
        public Framework.UI.Video.CombInputSettings SwitcherInputSettings => ColumnList.InputSettings;

        /// <summary>Inputs and outputs of every kind the window drives: switcher inputs, network inputs and outputs.</summary>
        public int GetNumTotalIOChannels()
        {
            // Ten switcher inputs, 4 entries in NetoutHwInputs and 2 network outputs give 16.
            return NumSwitcherInputs + NetoutHwInputs.Count + NetworkOutputConfiguration.Outputs.Count;
        }

        #endregion IExtApp

        #region I_PreviewHandler, IHasSwitcherHwnd, IDisposable

        /// <summary>
        /// A preview or iso monitor was created: it is kept, and its audio slider and outputs are
        /// kept in step with the mixer and the output settings.
        /// </summary>
        public void OnPreviewLoaded(object sender, EventArgs e)
        {
            // A sender already in a list is ignored, so each preview or iso monitor gets its
            // handlers only once.
            if (sender is OpenGLPreview preview && !m_PreviewRECTS.Contains(preview))
            {
                m_PreviewRECTS.Add(preview);
                // Each handler captures its preview, so the callback knows which preview raised
                // it.
                preview.AudioRowChanged += (s, a) => OnAudioRowChanged(preview, s, a);
                preview.MonitorSliderChanged += (s, a) => OnMonitorSliderChanged(preview, s, a);
                preview.OutputsChanged += (s, a) => OnOpenGlPreviewOutputsChanged(preview, s, a);
                // The new preview shows its outputs at once. Its audio slider follows the mixer
                // only when a mixer exists.
                UpdateOpenGlPreviewOutputs(preview);
                if (AudioMixer != null)
                    UpdateAudioSliderFromMixer(preview);
            }
            else if (sender is Components.UI.IsoMonitors.IsoMonitorLayout iso && !m_IsoMonitors.Contains(iso))
            {
                // Iso monitors are kept the same way and show their outputs at once.
                m_IsoMonitors.Add(iso);
                iso.OutputsChanged += (s, a) => OnIsoMonitorOutputsChanged(iso, s, a);
                UpdateIsoMonitorOutputs(iso);
            }
        }

        public IntPtr GetSwitcherHandle()
        {
            return (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
        }

        public void Dispose()
        {
            // The shutdown flag is set first, so code reading it stops before the queues close. A
            // second call finds the hook already null, and BlockingCollection accepts
            // CompleteAdding again.
            m_ShuttingDown = true;
            _UpdateStateTimer?.Stop();
            _KeyboardHook?.Dispose();
            // Nulled so that OnTriCasterKeyUpForKeyboardHook stops marking key-ups handled.
            _KeyboardHook = null;
            _ShortcutStatesFc4Queue.CompleteAdding();
            _TallyQueue.CompleteAdding();
        }

        #endregion

        #region Start-up

        /// <summary>
        /// Creates the window's communication servers: the command server that the engine sends
        /// its start-up &lt;config&gt; and &lt;exit/&gt; to, the switcher events server, the notifications
        /// server (for the notification button) and the shared playlists' finder.
        /// </summary>
        private void InitFC3Servers()
        {
            // The command server receives under CommandServerName and is handed this window.
            m_TCHDCommand = new TCHDCommand(CommandServerName, this);
            m_SwitcherEventsServer = new SwitcherEventsServer();
            m_NotificationSystemServer = new NotificationSystemServer();
            m_SharedPlaylistFinderReceiver = new Components.UI.DDR.SharedPlaylistFinderReceiver();
        }

        /// <summary>Runs off the UI thread: starts the thread that updates the built-in web pages.</summary>
        private void InitTriCasterSession()
        {
            // A background thread, so it does not keep the process running after the window exits.
            var pageThread = new System.Threading.Thread(UpdatePageThreadProc) { IsBackground = true, Name = "UpdatePage" };
            pageThread.Start();
        }

        private void LogVersion()
        {
            // Application.Current may be null here, and a missing build number prints as empty
            // text.
            Utilities.FrameworkDebugOutput($"Version : {FrameWork.Versions.CLR.Access.Setting("/product/version_id")} build {Application.Current?.Properties["build_number"]}", "TCXDINFO");
        }

        /// <summary>
        /// One external (IP) source controller per switcher input, for its video and for its audio,
        /// choosing from the NDI sources found (published as the "ndi_sources" web page).
        /// </summary>
        private void InitExternalSourceControllers()
        {
            // One IP source service is shared by every controller created below.
            var service = new Components.UI.Services.IPSourceService(new Framework.UI.Video.RemoteSource.IdentifySources());
            m_ExternalInputViewModel = new ExternalInputViewModel(this);
            // The view model's remote sources and input sources are set up before any controller
            // is built on it.
            m_ExternalInputViewModel.InitRemoteIdentifySources();
            m_ExternalInputViewModel.InitExtInputSources();
            // Eight switcher inputs give eight video and eight audio controllers, and the pair for
            // input i both take index i. NumSwitcherInputs is counted from the column list, so the
            // columns must be loaded first.
            for (int i = 0; i < NumSwitcherInputs; i++)
            {
                m_ExtInputVideoSourceControllerList.Add(new ExternalInputSourceController(service, i, m_ExternalInputViewModel));
                m_ExtInputAudioSourceControllerList.Add(new ExternalInputSourceController(service, i, m_ExternalInputViewModel));
            }
        }

        private void CreateProcessAutoPlayIfNecessary()
        {
            // Created on the first call only; later calls keep the first instance and its
            // DelegateManager.
            if (processAutoPlay == null)
                processAutoPlay = new ProcessAutoPlay(DelegateManager);
        }

        private void HandleExtOutputAudioSourceChanges()
        {
            // A changed source of an external audio output is routed to its tee input.
            foreach (var controller in m_ExtOutputAudioSourceControllerList)
                controller.SourceChanged += (s, e) =>
                {
                    var output = (ExternalOutputSourceController)s;
                    m_TeeConfig.MainTeeMgr.SetAndSendMapping("audio", output.TeeIndex, output.Index);
                };
        }

        private void AttachMeGhostButtons()
        {
            foreach (var switcher in Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels)
                switcher.GhostButtonsEnabled = true;
        }

        #endregion Start-up

        #region Panes

        private void ShowMediaPane()
        {
            MediaPane.Visibility = Visibility.Visible;
            MEDIA_Pane_Collapser_Button.Visibility = Visibility.Visible;
            MEDIA_Pane_Expander_Button.Visibility = Visibility.Collapsed;
            // Stores the collapsed flag in the session as text: "false" here and "true" in the
            // hide helpers.
            SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "false", false);
        }

        private void HideMediaPane()
        {
            MediaPane.Visibility = Visibility.Collapsed;
            MEDIA_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
            MEDIA_Pane_Expander_Button.Visibility = Visibility.Visible;
            SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", "true", false);
        }

        private void HideMEPane()
        {
            MePane.Visibility = Visibility.Collapsed;
            ME_Pane_Collapser_Button.Visibility = Visibility.Collapsed;
            ME_Pane_Expander_Button.Visibility = Visibility.Visible;
            SessionHandler.GetSessionHandler().SetAttribute("me_pane_collapsed", "true", false);
        }

        /// <summary>Hides the switcher area so the selected lower tab fills the window.</summary>
        private void HideUI()
        {
            // Only the switcher area collapses, and RestoreUI sets the same session flag back to
            // "false".
            Main_Switcher_Area.Visibility = Visibility.Collapsed;
            SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true", false);
        }

        /// <summary>Shows the switcher area again, undoing HideUI.</summary>
        private void RestoreUI()
        {
            Main_Switcher_Area.Visibility = Visibility.Visible;
            SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false", false);
        }

        public void SetupMainSwitcherPaneView()
        {
            // The main view colors the standard tab and shows the switcher area and the ME pane.
            // SetupSimpleSwitcherPaneView shows only the switcher area, and SetupShowView shows
            // only the media pane.
            Standard_Tab.Background = SwitcherTabColor;
            Main_Switcher_Area.Visibility = Visibility.Visible;
            MePane.Visibility = Visibility.Visible;
        }

        public void SetupSimpleSwitcherPaneView()
        {
            Main_Switcher_Area.Visibility = Visibility.Visible;
            MePane.Visibility = Visibility.Collapsed;
        }

        public void SetupShowView()
        {
            Main_Switcher_Area.Visibility = Visibility.Collapsed;
            MePane.Visibility = Visibility.Collapsed;
            ShowMediaPane();
        }

        private void SetupHLC100PaneView()
        {
            MePane.Visibility = Visibility.Collapsed;
            // HideMediaPane also updates the collapse buttons and records the flag in the session.
            HideMediaPane();
        }

        private void OnGridSplitterDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging up grows the media pane; it never shrinks below zero nor outgrows the tab.
            double height = Math.Max(0, Math.Min(MediaPane.ActualHeight - e.VerticalChange, TCXDLiveTab.ActualHeight));
            // Dragging up gives a negative VerticalChange: a height of 200 and a change of -50 set
            // 250, capped at the tab's height. A drag past the bottom gives 0.
            MediaPane.Height = height;
            // A drag that opens a collapsed pane shows it fully, updating its buttons and its
            // session flag.
            if (height > 0 && MediaPane.Visibility != Visibility.Visible)
                ShowMediaPane();
        }

        /// <summary>A switcher pane changed its layout: the iso monitors show their outputs again.</summary>
        private void UpdateIsoMonitors(SwitcherPaneModeChangedEventArgs e)
        {
            // The event args are not read; every iso monitor is updated.
            foreach (var iso in m_IsoMonitors)
                UpdateIsoMonitorOutputs(iso);
        }

        private void MonitorsPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any size change of the monitors panel relays out the monitors grid.
            ProcessMonitorsSizeChange();
        }

        public void ProcessMonitorsSizeChange()
        {
            // Invalidating and then calling UpdateLayout measures and arranges the grid at once,
            // rather than on the next layout pass.
            Monitors_Grid.InvalidateMeasure();
            Monitors_Grid.UpdateLayout();
        }

        /// <summary>The switcher's automatic colors changed: the config panel shows its column's new colors.</summary>
        private void UpdateConfigPanelAutocolor(object sender, EventArgs e)
        {
            var col = TheConfigPanel?.Column;
            // A column with no entry in the auto color list, at index -1 or past the list's end,
            // gets null.
            if (col != null)
                TheConfigPanel.InputAutoColorConfig = (col.ColumnIndex >= 0 && col.ColumnIndex < ColumnList.AutoColorConfig.InputConfigs.Count) ? ColumnList.AutoColorConfig.InputConfigs[col.ColumnIndex] : null;
        }

        /// <summary>A display's settings changed: its frequency is checked against the session's again.</summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            validateFreq();
        }

        private void FocusTriCasterWindowOnPopupClose(object sender, EventArgs e)
        {
            FocusTriCasterWindow();
        }

        #endregion Panes

        #region Shortcut handlers

        private void OnSurfaceConnected(object sender, ShortcutEventArgs args)
        {
            // Connections are posted at low priority and disconnections at medium priority.
            NotificationSystem.Instance.AddMessage($"Control surface connected: {args.Value}", PriorityLevel.Low);
        }

        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs args)
        {
            NotificationSystem.Instance.AddMessage($"Control surface disconnected: {args.Value}", PriorityLevel.Medium);
        }

        private void OnDisplayVersion(object sender, ShortcutEventArgs args)
        {
            NotificationSystem.Instance.AddMessage($"Version {FrameWork.Versions.CLR.Access.Setting("/product/version_id")} build {Application.Current.Properties["build_number"]}", PriorityLevel.Low);
        }

        private void OnDisplayHardwareVersion(object sender, ShortcutEventArgs args)
        {
            NotificationSystem.Instance.AddMessage($"Hardware version {FrameWork.Versions.CLR.Access.Setting("/product/hardware_version")}", PriorityLevel.Low);
        }

        /// <summary>"ext", "netN", "netpvw" and "gpi" go to the external-input controllers through the engine.</summary>
        private void ProcessExtShortcut(object sender, ShortcutEventArgs args)
        {
            // SecurityElement.Escape turns quotes, ampersands and angle brackets into entities, so
            // a value such as a"b is sent as a&quot;b and the XML stays well formed. A null value
            // is sent empty. The message goes to "switcher:command" and is disposed after sending.
            using (var xml = new FrameWork.Communication3.CLR.Xml($"<shortcuts><shortcut name=\"{System.Security.SecurityElement.Escape(args.ShortcutName)}\" value=\"{System.Security.SecurityElement.Escape(args.Value?.ToString() ?? "")}\"/></shortcuts>"))
                xml.Send("switcher:command");
        }

        private void ProcessHttpRequestShortcut(object sender, ShortcutEventArgs args)
        {
            // A value that is not a string, or an empty one, sends nothing.
            string url = args.Value as string;
            if (string.IsNullOrEmpty(url))
                return;
            // The request runs on a pool thread so the UI does not wait. Its response is
            // discarded, and a failure is only logged.
            Task.Run(() =>
            {
                try { using (var client = new System.Net.WebClient()) client.DownloadString(url); }
                catch (Exception ex) { Utilities.FrameworkDebugOutput("http_request failed: " + ex.Message, "TCXDINFO"); }
            });
        }

        /// <summary>"set_datalink" (key, value): sets a DataLink key; the value may also come as the shortcut's value.</summary>
        private void ProcessSetDataLinkShortcut(object sender, ShortcutEventArgs args)
        {
            // Without a "key" parameter nothing is set. The value comes from the "value"
            // parameter, else from the shortcut's own value, else it is empty text.
            string key = args.GetValue("key") as string;
            if (!string.IsNullOrEmpty(key))
                Framework.UI.Video.DataLink.DataLinkStateData.GetDataLinkStateData().SetValue(key, (args.GetValue("value") ?? args.Value)?.ToString() ?? string.Empty);
        }

        /// <summary>"datalink_set" names its key and value the same way as "set_datalink".</summary>
        private void ProcessDataLinkSetShortcut(object sender, ShortcutEventArgs args)
        {
            ProcessSetDataLinkShortcut(sender, args);
        }

        private void ProcessRemoveDataLinkKeyShortcut(object sender, ShortcutEventArgs args)
        {
            // The key may come as a "key" parameter or as the shortcut's value, and the parameter
            // wins when both exist.
            string key = args.GetValue("key") as string ?? args.Value as string;
            if (!string.IsNullOrEmpty(key))
                Framework.UI.Video.DataLink.DataLinkStateData.GetDataLinkStateData().RemoveKey(key);
        }

        private void OnMEIndexChanged(object sender, ShortcutEventArgs args)
        {
            // A null value converts to index 0 and a non-numeric string throws; the shortcut's
            // name is passed on with it.
            m_MePreviewManager?.SetPreviewIndex(args.ShortcutName, Convert.ToInt32(args.Value));
        }

        private void OnToggleTallyWatermark(object sender, ShortcutEventArgs args)
        {
            // Reads the option and writes its inverse, so each call flips it.
            bool on = !TopBarControl.MenuController.GetOption(MenuOption.TallyWatermarkSwitching);
            TopBarControl.MenuController.SetOption(MenuOption.TallyWatermarkSwitching, on);
        }

        /// <summary>"virtualinputs_delegate_flags" selects the virtual inputs delegates' options.</summary>
        public void HandleVirtualInputDelegateShortcut(object sender, ShortcutEventArgs args)
        {
            // A missing value or delegate manager leaves the delegates' flags unchanged.
            if (DelegateManager == null || args.Value == null)
                return;
            // Every VirtualInputsDelegate gets the same flags, converted to a long.
            foreach (var @delegate in DelegateManager.DelegateList.OfType<VirtualInputsDelegate>())
                @delegate.SelectDelegateFlags(Convert.ToInt64(args.Value));
        }

        /// <summary>The surfaces' lights follow a change of the delegates that pick what their rows drive.</summary>
        private void VirtualInputsDelegateSelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            // Does nothing while there is no delegate manager or product surface delegate.
            DelegateManager?.ProductSurfaceDelegate?.RefreshSurfaceLights();
        }

        /// <summary>"streaming_toggle" starts or stops the main stream output's streams and recordings (a value of 0 stops, none toggles).</summary>
        private void OnStreamingToggle(object sender, ShortcutEventArgs args)
        {
            // Only the controller at index 0 is used; without one the shortcut does nothing.
            var controller = Components.UI.RemoteStreaming.StreamingConfiguration.GetControllerFromIndex(0);
            if (controller == null)
                return;
            // A missing value toggles: when not streaming it gives true and starts, and when
            // streaming it gives false and stops. A given value is converted to bool. Starting
            // while already streaming, or stopping while stopped, does nothing.
            if (Convert.ToBoolean(args.Value ?? !controller.IsStreaming))
            {
                if (!controller.IsStreaming)
                    controller.Streamer.StartStreaming(controller);
            }
            else if (controller.IsStreaming)
                controller.Streamer.StopStreaming(controller);
        }

        #endregion Shortcut handlers

        #region Menus and popups

        /// <summary>The macros menu's global variables window (kept, it only hides when closed).</summary>
        private void OnGlobalVariablesClick(object sender, RoutedEventArgs e)
        {
            // Created and owned once; later clicks show the same window.
            if (m_GlobalVariables == null)
            {
                m_GlobalVariables = new Components.UI.Macros.GlobalVariablesConfiguration();
                m_GlobalVariables.FixOwner();
            }
            m_GlobalVariables.Show();
        }

        /// <summary>The import media entry: the picked files join the import queue, which reads them and starts importing.</summary>
        private void OnImportMediaClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            // A cancelled or closed dialog imports nothing.
            if (dialog.ShowDialog(this) != true)
                return;
            var importConfiguration = new Importing.ImportConfiguration();
            // Each picked file becomes an item titled with its file name.
            var items = dialog.FileNames.Select(file => new Importing.ViewModels.ImportItem(file)).ToList();
            // The items join the new configuration's collection and are also passed to AddItems.
            items.ForEach(importConfiguration.ImportItemCollection.Add);
            Importing.ImportConfiguration.AddItems(items);
            // BeginProcessing is called last, once the items are in both places.
            importConfiguration.BeginProcessing();
        }

        /// <summary>An audio mixer input's gear: its audio settings open beside it.</summary>
        private void OnAudioConfigRequest(object sender, Components.UI.AudioMixer.AudioConfigRequestEventArgs e)
        {
            // The panel gets its mixer, stream and source controller before the popup opens at the
            // gear.
            TheAudioConfigPanel.AudioMixer = AudioMixer;
            TheAudioConfigPanel.AudioStream = e.AudioStream;
            TheAudioConfigPanel.InputSourceController = e.AudioStream.ConfigExternalInputSourceController;
            TheAudioConfigPopup.PlacementTarget = e.PlacementTarget;
            TheAudioConfigPopup.IsOpen = true;
        }

        private void OnAudioConfigClose(object sender, EventArgs e)
        {
            TheAudioConfigPopup.IsOpen = false;
        }

        /// <summary>The workspace area's layouts, chosen from the workspaces menu; the app desktop is one of them.</summary>
        private void InitWorkspaces()
        {
            // The area keeps a 16:9 aspect, and LoadSavedSlot then restores the layout that was
            // last saved.
            m_WorkspaceManager = new WorkspaceManager(TheWorkspaceArea, TheWorkspaceMenu, 16.0 / 9.0, "interface", "WORKSPACES",
                new[] { new Uri("pack://application:,,,/Modules.UI;component/Workspaces/Workspaces.xaml") }, new DwmManager(), -1,
                appDesktopUri: new Uri("pack://application:,,,/Modules.UI;component/Workspaces/AppDesktop.xaml"));
            m_WorkspaceManager.LoadSavedSlot();
        }

        #endregion Menus and popups

        #region Keys

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey, so Alt+F is
            // passed on as F. The event is handled only when ProcessKeyDown returns true.
            e.Handled = Shortcuts.GetShortcuts().ProcessKeyDown(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers);
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Key-ups that happen while the window lacks focus never arrive, so held keys are
            // released here rather than left pressed.
            Shortcuts.GetShortcuts().ReleaseAllKeys();
        }

        private void OnTriCasterKeyUp(object sender, KeyEventArgs e)
        {
            // Same SystemKey handling as on key down.
            e.Handled = Shortcuts.GetShortcuts().ProcessKeyUp(e.Key == Key.System ? e.SystemKey : e.Key, Keyboard.Modifiers);
        }

        private void OnTriCasterKeyUpForKeyboardHook(object sender, KeyEventArgs e)
        {
            // The hook already saw this key; only mark it handled so WPF does not act on it twice.
            e.Handled = _KeyboardHook != null;
        }

        private bool OnKeyboardHookKeyDown(Key key)
        {
            // Keys from the hook count only while this window is active; otherwise they are left
            // unhandled.
            return IsActive && Shortcuts.GetShortcuts().ProcessKeyDown(key, Keyboard.Modifiers);
        }

        private bool OnKeyboardHookKeyUp(Key key)
        {
            return IsActive && Shortcuts.GetShortcuts().ProcessKeyUp(key, Keyboard.Modifiers);
        }

        #endregion Keys

        #region Exit

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Cleanup is skipped once m_HasCleanedUp is set, while Dispose runs on every call.
            if (!m_HasCleanedUp)
            {
                m_ShuttingDown = true;
                // The flag is set before cleanup so that code running during it sees the shutdown.
                CleanUpForExit();
            }
            Dispose();
        }

        /// <summary>Closing the window cleans up for exit (the session saves for exit) while the window still stands.</summary>
        private void OnTCHDClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Passes null ExitEventArgs, which OnApplicationExit does not read. The close is not
            // cancelled.
            OnApplicationExit(sender, null);
        }

        private void OnSaveForExit(object sender, EventArgs e)
        {
            // Stored with the current culture's number format.
            if (_serializeOnExit)
                SessionHandler.GetSessionHandler().SetAttribute("media_pane_height", MediaPane.Height.ToString(), false);
        }

        /// <summary>Starts the process set with SetProcessToLaunchOnExit, if any.</summary>
        private void sp()
        {
            if (string.IsNullOrEmpty(m_ProcessToLaunchOnExit))
                return;
            // UseShellExecute lets the path be a document or a program, opened the way the shell
            // opens it. Null arguments become empty.
            Process.Start(new ProcessStartInfo(m_ProcessToLaunchOnExit, m_ExitProcessArgs ?? string.Empty) { UseShellExecute = true });
        }

        private bool showFrequencyWarning()
        {
            // The warning is shown unless the session holds "false" in any case; a missing
            // attribute shows it.
            return !"false".Equals(SessionHandler.GetSessionHandler().GetAttribute("show_frequency_warning"), StringComparison.OrdinalIgnoreCase);
        }

        private void disableFrequencyWarning()
        {
            // Stores "false" in the session, which showFrequencyWarning reads back as not shown.
            SessionHandler.GetSessionHandler().SetAttribute("show_frequency_warning", "false", true);
        }

        #endregion Exit

        /// <summary>
        /// GetParent from user32 returns a window's parent or owner handle.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetParent(IntPtr hWnd);

        /// <summary>The window that hosts this one (the switcher output window once it has parented us), or zero.</summary>
        private IntPtr GetParentHwnd()
        {
            // Before the window has a handle, Handle is zero and GetParent returns zero.
            return GetParent(new WindowInteropHelper(this).Handle);
        }
    }
}
