// Stand-in for the remote-capture library's base window (outside code): the state a remote-capture window
// shares with its program (inputs, workspaces, settings) and the helpers it calls. Its workspaces host one
// preview per input (tagged "Input1"...), whose Loaded reaches OnNetProgramInputLoaded and whose double click
// opens the settings popup over it (opened from elsewhere, the popup shows the first input); drawing video into
// the previews, VU and tally are the engine's work and are not done here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Framework.UI.Video;

namespace Components.UI.RemoteCapture
{
    public class RemoteCaptureWindow : Window
    {
        /// <summary>How many workspace layouts a display offers.</summary>
        public const int WorkspaceLayouts = 7;

        private bool m_IsWindowInitialized;
        private DispatcherTimer m_RefreshTimer;

        protected RemoteCaptureApp m_App;
        protected SwitcherDisplaySettings m_SwitcherDisplaySettings;
        protected SerializedSettings m_SerializedSettings;
        protected MachineInfo m_MachineInfo;
        protected List<ExtInputConfigViewModel> m_ExternalInputViewModels = new List<ExtInputConfigViewModel>();
        protected ShortcutManager m_shortcutManager;
        protected DispatcherTimer m_MouseTimer;
        protected VGAScreen m_VgaScreen;
        protected Popup m_SetupConfigPopup;
        protected ContentControl m_PrimaryInputContainer;
        protected List<RadioButton> m_PrimaryMonitorButtons = new List<RadioButton>();
        protected List<RadioButton> m_SecondaryMonitorButtons = new List<RadioButton>();
        protected List<WorkspaceBase> m_InputWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_VgaWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_FullFrameWorkspaces = new List<WorkspaceBase>();
        protected IntPtr m_WpfWindowHwnd;
        protected HwndSourceHook m_hwndSourceHook;
        protected MediaBrowser m_MediaBrowser;
        protected bool m_CursorHidden;
        protected DateTime m_LastWin32MouseDown;
        private readonly List<PreviewWindow> m_Previews = new List<PreviewWindow>();

        /// <summary>Raised once the derived window has set IsWindowInitialized.</summary>
        public event EventHandler OnWindowInitializedEvent;

        public SerializedSettings SerializedSettings => m_SerializedSettings;
        public MachineInfo MachineInfo => m_MachineInfo;
        public List<ExtInputConfigViewModel> ExternalInputViewModels => m_ExternalInputViewModels;

        public bool ShowFullFramePreview { get; set; }

        public bool IsWindowInitialized
        {
            get { return m_IsWindowInitialized; }
            set
            {
                m_IsWindowInitialized = value;
                if (value)
                    OnWindowInitializedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>One configuration view model per input, with its controllers and the grab folder, display name and
        /// latencies kept in the session; the input's recorder records into its grab folder.</summary>
        protected void SetupExtConfigViewModels()
        {
            m_ExternalInputViewModels.Clear();
            if (m_App == null)
                return;
            SessionHandler session = SessionHandler.GetSessionHandler();
            for (int i = 0; i < m_App.NumInputs; i++)
            {
                var video = i < m_App.ExtInputVideoSourceControllerList.Count ? m_App.ExtInputVideoSourceControllerList[i] : null;
                var audio = i < m_App.ExtInputAudioSourceControllerList.Count ? m_App.ExtInputAudioSourceControllerList[i] : null;
                int delay;
                if (video != null && int.TryParse(session.GetAttribute("Delay", "VideoLatencySetting_" + i), out delay))
                    video.VideoDelay = delay;
                if (audio != null && int.TryParse(session.GetAttribute("Delay", "AudioLatencySetting_" + i), out delay))
                    audio.AudioDelay = delay;
                var recorder = i < m_App.RecordConfiguration.Recorders.Count ? m_App.RecordConfiguration.Recorders[i] : null;
                var viewModel = new ExtInputConfigViewModel
                {
                    ExtInputVideoSourceController = video,
                    ExtInputAudioSourceController = audio,
                    DisplayName = session.GetAttribute("DisplayName", "ExtInput_" + i)
                };
                viewModel.PropertyChanged += (s, e) =>
                {
                    if (recorder != null && e.PropertyName == nameof(ExtInputConfigViewModel.GrabFolder))
                        recorder.Path = viewModel.GrabFolder;
                };
                viewModel.GrabFolder = session.GetAttribute("Path", "GrabInput_" + i);
                m_ExternalInputViewModels.Add(viewModel);
            }
        }

        protected void HandleExtInputVideoSourceChanges()
        {
            foreach (var controller in m_App.ExtInputVideoSourceControllerList)
                controller.SelectedSourceChanged += (s, e) => ProcessVideoSourceChanged((ExternalInputSourceController)s);
        }

        protected void HandleExtInputAudioSourceChanges()
        {
        }

        protected void HandleExtOutputVideoSourceChanges()
        {
        }

        protected virtual void ProcessVideoSourceChanged(ExternalInputSourceController controller)
        {
        }

        public virtual void OnNetProgramInputLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>Fills the list with the display's workspace layouts, tagged by index, each with a preview of every input.</summary>
        protected void PopulateWorkSpaces(List<WorkspaceBase> workspaces, bool isPrimary)
        {
            workspaces.Clear();
            for (int i = 0; i < WorkspaceLayouts; i++)
                workspaces.Add(WithPreviews(new WorkspaceBase { Tag = i.ToString(), IsPrimaryWorkspace = isPrimary }, 0, m_App.NumInputs));
        }

        /// <summary>One full-frame workspace per input, tagged by input, with that input's preview.</summary>
        protected void InitFullFrameWorkspaces()
        {
            m_FullFrameWorkspaces.Clear();
            for (int i = 0; i < m_App.NumInputs; i++)
                m_FullFrameWorkspaces.Add(WithPreviews(new FullFrameWorkspace { Tag = i.ToString(), IsPrimaryWorkspace = true }, i, 1));
        }

        private WorkspaceBase WithPreviews(WorkspaceBase workspace, int firstInput, int count)
        {
            var grid = new UniformGrid();
            for (int i = firstInput; i < firstInput + count; i++)
            {
                var preview = new NetInputVideoPreview { Tag = "Input" + (i + 1) };
                preview.Loaded += OnNetProgramInputLoaded;
                m_Previews.Add(preview);
                grid.Children.Add(preview);
            }
            workspace.Content = grid;
            return workspace;
        }

        /// <summary>Once the window is initialized, a double click on an input's preview opens the settings popup over it;
        /// the popup's Tag is the first input's preview, for the popup opened from elsewhere (the footer).</summary>
        protected void HandlePopupActions()
        {
            OnWindowInitializedEvent += (s, e) =>
            {
                if (m_SetupConfigPopup != null)
                    m_SetupConfigPopup.Tag = m_Previews.FirstOrDefault();
                foreach (var preview in m_Previews)
                    preview.MouseDoubleClick += OnPreviewSetupAction;
            };
        }

        private void OnPreviewSetupAction(object sender, MouseButtonEventArgs e)
        {
            if (m_SetupConfigPopup == null)
                return;
            CloseAllOpenedPopups(null);
            m_SetupConfigPopup.PlacementTarget = (PreviewWindow)sender;
            m_SetupConfigPopup.IsOpen = true;
        }

        /// <summary>Keeps the inputs' display names in the session.</summary>
        protected void SerializePreviewWindowSettings()
        {
            for (int i = 0; i < m_ExternalInputViewModels.Count; i++)
                SessionHandler.GetSessionHandler().SetAttribute("DisplayName", m_ExternalInputViewModels[i].DisplayName, "ExtInput_" + i, true);
        }

        /// <summary>Leaves full-frame preview on the display.</summary>
        protected void SetDisplayWorkspace(bool isPrimary)
        {
            foreach (var workspace in m_FullFrameWorkspaces.Where(w => w.IsPrimaryWorkspace == isPrimary))
                workspace.IsSelected = false;
        }

        /// <summary>Refreshes the layout once, after the delay.</summary>
        protected void DeferRefresh(int milliseconds)
        {
            m_RefreshTimer?.Stop();
            m_RefreshTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            m_RefreshTimer.Tick += (s, e) =>
            {
                ((DispatcherTimer)s).Stop();
                InvalidateMeasure();
                UpdateLayout();
            };
            m_RefreshTimer.Start();
        }

        /// <summary>Closes every popup of the window but the one given.</summary>
        protected void CloseAllOpenedPopups(Popup except)
        {
            ClosePopups(this, except);
        }

        private static void ClosePopups(DependencyObject parent, Popup except)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                var popup = child as Popup;
                if (popup != null && popup != except)
                    popup.IsOpen = false;
                if (child is DependencyObject)
                    ClosePopups((DependencyObject)child, except);
            }
        }

        protected void SetupConfigPopupDataContext(Popup popup, int switcherInNum)
        {
            if (switcherInNum >= 0 && switcherInNum < m_ExternalInputViewModels.Count)
                popup.DataContext = m_ExternalInputViewModels[switcherInNum];
        }

        /// <summary>True when no other input's display name is the text.</summary>
        protected bool ValidateInputPreviewNames(TextBox textbox)
        {
            return !m_ExternalInputViewModels.Any(vm => vm != textbox.DataContext && vm.DisplayName == textbox.Text);
        }

        /// <summary>Keeps only the newest media file of the list.</summary>
        protected void RemoveMediaFileIfNecessary(IList<ExternalSourceModel> sources)
        {
            var mediaFiles = sources.OfType<MediaFileModel>().ToList();
            for (int i = 0; i < mediaFiles.Count - 1; i++)
                sources.Remove(mediaFiles[i]);
        }

        protected bool IsProcessOpen(string name)
        {
            return Process.GetProcessesByName(name).Length > 0;
        }

        protected void SetFocusOnConnectWindow(bool keepOwner)
        {
            Activate();
            Focus();
        }

        protected bool? ShowRebootWarningDialog()
        {
            return MessageBox.Show(this, "The new computer name takes effect after a restart. Rename the computer?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>Asks whether to set the recording path of the recorder (of every recorder for -1).</summary>
        protected bool? ShowRecordPathNotSetWarningDialog(int recorder)
        {
            string which = recorder < 0 ? "Some recorders have" : "Recorder " + (recorder + 1) + " has";
            return MessageBox.Show(this, which + " no recording path. Set it in the configuration panel?", Title, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        protected void ShowAeroWarningDialog()
        {
            MessageBox.Show(this, "Desktop composition is off: the video previews may not show.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        // The engine's work (its video windows, tally, VU meters, media controllers, preview storyboards, quality): not done here.
        protected void ClearWindows() { }
        protected void InitTallyStates() { }
        protected void SetMediaControllerMediaAddedEvents() { }
        protected void SetupSwitcherVuXML() { }
        protected void TogglePreviewWindowStoryboards(PreviewWindow previewWindow) { }
        protected void AdjustQualityForHardwareInputs(int switcherIn, bool isHardwareInput) { }
    }
}
